using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// Reads the switch family parameters that say which wires a device takes: the Yes/No parameters
    /// "Ground", "Phase", "Neutral", "Command", "Relay" and "4Way", and the integer "Return" (number of returns),
    /// on the instance or on its type. A device without the parameter keeps the default rules.
    /// </summary>
    public class FamilyParameterFindSwitchFactory
    {
        public const string Ground = "Ground";
        public const string Phase = "Phase";
        public const string Neutral = "Neutral";
        public const string Return = "Return";
        public const string Command = "Command";
        public const string Relay = "Relay";
        public const string FourWay = "4Way";

        public bool HasGround(Element element, out bool value) => TryGetYesNo(element, Ground, out value);

        public bool HasPhase(Element element, out bool value) => TryGetYesNo(element, Phase, out value);

        public bool HasNeutral(Element element, out bool value) => TryGetYesNo(element, Neutral, out value);

        public bool IsRelay(Element element) => TryGetYesNo(element, Relay, out var value) && value;

        public bool Is4Way(Element element) => TryGetYesNo(element, FourWay, out var value) && value;

        /// <summary>
        /// The largest number of returns that the elements ask for
        /// </summary>
        public bool HasReturn(IEnumerable<Element> elements, out int value)
        {
            var returns = elements.Select(e => TryGetInteger(e, Return, out var number) ? number : (int?)null).Where(n => n.HasValue).ToList();
            value = returns.Any() ? returns.Max().Value : 0;
            return returns.Any();
        }

        /// <summary>
        /// Whether any of the elements asks for a command wire
        /// </summary>
        public bool HasCommand(IEnumerable<Element> elements, out bool value)
        {
            var commands = elements.Select(e => TryGetYesNo(e, Command, out var command) ? command : (bool?)null).Where(n => n.HasValue).ToList();
            value = commands.Any(c => c.Value);
            return commands.Any();
        }

        private bool TryGetYesNo(Element element, string name, out bool value)
        {
            var found = TryGetInteger(element, name, out var number);
            value = number != 0;
            return found;
        }

        private bool TryGetInteger(Element element, string name, out int value)
        {
            value = 0;
            var parameter = FindParameter(element, name);
            if (parameter == null || !parameter.HasValue || parameter.StorageType != StorageType.Integer)
                return false;
            value = parameter.AsInteger();
            return true;
        }

        private Parameter FindParameter(Element element, string name)
        {
            if (element == null)
                return null;
            var parameter = element.LookupParameter(name);
            if (parameter == null && element.Document?.GetElement(element.GetTypeId()) is Element type)
                parameter = type.LookupParameter(name);
            return parameter;
        }
    }
}
