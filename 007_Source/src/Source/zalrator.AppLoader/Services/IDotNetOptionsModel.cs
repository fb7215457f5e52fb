/*
 * Describes one named option with its description, a read-only Type and a settable value.
 */
using System;

namespace zalrator.AppLoader.Services
{
    public interface IDotNetOptionsModel
    {
        string Name { get; set; }
        string Description { get; set; }
        Type Type { get; }
        object Value { get; set; }
    }
}
