using Autodesk.Revit.DB;

namespace zalrator.Revit.ExtensibleParameter.Parameters;

/// <summary>
/// Interface for Parameter Element with type <typeparamref name="T"/>
/// </summary>
/// <typeparam name="T">Element type</typeparam>
public interface IParameterElement<T> : IParameterFactory
    where T : class
{
    /// <summary>
    /// Get <typeparamref name="T"/> element
    /// </summary>
    /// <returns>Element</returns>
    T GetParameter();
}
