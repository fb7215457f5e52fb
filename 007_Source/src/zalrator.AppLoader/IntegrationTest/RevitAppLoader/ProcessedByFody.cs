using System;

/// <summary>
/// Contains version information on all NuGet packages and tools that are processed by Fody at
/// build-time.
/// </summary>
internal class zalratorAppLoader_ProcessedByFody
{
    /// <summary>Version of Fody used to build this assembly</summary>
    internal const string FodyVersion = "6.8.2.0";

    /// <summary>Version of Costura.Fody used to build this assembly</summary>
    internal const string Costura = "6.0.0";

    /// <summary>Version of PropertyChanged.Fody used to build this assembly</summary>
    internal const string PropertyChanged = "3.4.1.0";

    /// <summary>Version of Validar.Fody used to build this assembly</summary>
    internal const string Validar = "1.9.0.0";
}
