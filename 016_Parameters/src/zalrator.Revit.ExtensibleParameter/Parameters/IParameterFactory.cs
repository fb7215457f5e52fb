using Autodesk.Revit.DB;

namespace zalrator.Revit.ExtensibleParameter.Parameters;

/// <summary>
/// Interface for Parameter Factory
/// </summary>
public interface IParameterFactory
{
    /// <summary>
    /// Get the <see cref="Element"/> instance
    /// </summary>
    /// <returns>Element</returns>
    Element GetElement();

    /// <summary>
    /// Name of Parameter Element
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Value of Parameter Element
    /// </summary>
    object Value { get; set; }
}

/// <summary>
/// Common interface for Parameter Elements with value
/// </summary>
/// <typeparam name="T">Value Type</typeparam>
public interface IParameterFactory<T> : IParameterFactory
{
    /// <summary>
    /// Gets or sets the value of the parameter.
    /// </summary>
    new T Value { get; set; }

    /// <summary>
    /// Set the <paramref name="value"/> to the parameter.
    /// </summary>
    /// <param name="value">Value of parameter</param>
    void SetValue(T value);

    /// <summary>
    /// Get the parameter value
    /// </summary>
    /// <returns>Value</returns>
    T GetValue();

    /// <summary>
    /// Clear the parameter value
    /// </summary>
    void ClearValue();

    /// <summary>
    /// Is the field value has no text.
    /// </summary>
    /// <returns></returns>
    bool? IsValueClear();

    /// <summary>
    /// Set the default parameter value
    /// </summary>
    void DefaultValue();

    /// <summary>
    /// Check if parameter value is not empty.
    /// </summary>
    /// <returns>Value is not empty</returns>
    bool HasValue();
}
