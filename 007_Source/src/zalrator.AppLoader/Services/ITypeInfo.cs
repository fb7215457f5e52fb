/*
 * Describes one type through its Type, its names, a path, display text, a description and an
 * obsolete flag.
 */
using System;

namespace zalrator.AppLoader.Services
{
    public interface ITypeInfo
    {
        Type Type { get; }
        string Name { get; }
        string FullName { get; }
        string Path { get; }
        string DisplayName { get; }
        string Description { get; }
        bool Obsolete { get; }
    }
}
