using System.ComponentModel;

namespace App.ConnectorTools
{
    /// <summary>
    /// The cached event arguments of the property changes that RoutesSuperWiresShowCommand.Model raises when its wire is
    /// set: its Name and its SuperWire (what 020's copy leaves to PropertyChanged.Fody)
    /// </summary>
    internal static class PropertyNames
    {
        internal static readonly PropertyChangedEventArgs e = new PropertyChangedEventArgs("Name");
        internal static readonly PropertyChangedEventArgs f = new PropertyChangedEventArgs("SuperWire");
    }
}
