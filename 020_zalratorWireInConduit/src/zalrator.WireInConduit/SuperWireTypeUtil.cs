/*
 * Provides extension methods on SuperWireType that turn a wire kind into a display tag, a colour,
 * a wire size string read from an ElectricalSystem, and a few yes/no category tests. Each method
 * is a pure switch over the enum. The only exception is GetColor, which draws a fresh random shade
 * for three of the kinds. The size lookups delegate to the Get…Size extension methods on
 * ElectricalSystem. They return an empty string when no system is given. The methods share no
 * state and need no call order.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using zalrator.WireInConduit.Extensions.Electricals;

namespace zalrator.WireInConduit
{
    public static class SuperWireTypeUtil
    {
        /// <summary>
        /// Returns a one-letter tag for six kinds. Data and Null, like any other value, fall to the
        /// default and yield an empty string, so a label built from this tag gains nothing for
        /// those kinds.
        /// </summary>
        public static string TagName(this SuperWireType type)
        {
            switch (type)
            {
                case SuperWireType.Hot: return "F";
                case SuperWireType.Parallel: return "P";
                case SuperWireType.Command: return "C";
                case SuperWireType.Return: return "R";
                case SuperWireType.Neutral: return "N";
                case SuperWireType.Ground: return "T";
                case SuperWireType.Null:
                default:
                    return "";
            }
        }

        /// <summary>
        /// Hot, Neutral, Ground and Data always get the same fixed colour. Command, Parallel and
        /// Return get a random shade that keeps the same hue.
        /// </summary>
        public static Color GetColor(this SuperWireType type)
        {
            switch (type)
            {
                case SuperWireType.Hot:
                    return new Color(255, 70, 0);
                case SuperWireType.Neutral:
                    return new Color(0, 140, 255);
                case SuperWireType.Ground:
                    return new Color(0, 255, 70);
                case SuperWireType.Command:
                    // Next(64) returns 0 to 63, so the channel value lies between 128 and 191. For
                    // example, a draw of 10 gives 138 and the colour (138, 138, 0). A new Random
                    // is built on each call, so repeated calls for the same kind can return
                    // different shades.
                    var randCommand = (byte)(128 + new System.Random().Next(64));
                    return new Color(randCommand, randCommand, 0);
                case SuperWireType.Parallel:
                    var randParallel = (byte)(128 + new System.Random().Next(64));
                    return new Color(0, randParallel, randParallel);
                case SuperWireType.Return:
                    var randReturn = (byte)(128 + new System.Random().Next(64));
                    return new Color(randReturn, 0, randReturn);
                case SuperWireType.Data:
                    return new Color(200, 70, 255);
                // Null and any value not listed above end up here as mid grey.
                default:
                    return new Color(128, 128, 128);
            }
        }

        /// <summary>
        /// When no electrical system is passed, it returns an empty string and reads nothing.
        /// Otherwise it asks the system for the size that matches the conductor role.
        /// </summary>
        public static string SizeNameString(this SuperWireType type, ElectricalSystem ElectricalSystem)
        {
            string result = "";
            if (ElectricalSystem != null)
            {
                switch (type)
                {
                    case SuperWireType.Hot:
                    case SuperWireType.Return:
                    case SuperWireType.Parallel:
                    case SuperWireType.Command:
                        result = ElectricalSystem.GetWireSizeHot();
                        break;
                    case SuperWireType.Neutral:
                        result = ElectricalSystem.GetWireSizeNeutral();
                        break;
                    case SuperWireType.Ground:
                        result = ElectricalSystem.GetWireSizeGround();
                        break;
                    case SuperWireType.Data:
                        result = ElectricalSystem.GetWireSizeData();
                        break;
                    case SuperWireType.Null:
                    default:
                        result = ElectricalSystem.GetWireSizeMax();
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses exactly the same mapping and null handling as SizeNameString, so for the same
        /// inputs the two return the same string.
        /// </summary>
        public static string SizeName(this SuperWireType type, ElectricalSystem ElectricalSystem)
        {
            string result = "";
            if (ElectricalSystem != null)
            {
                switch (type)
                {
                    case SuperWireType.Hot:
                    case SuperWireType.Return:
                    case SuperWireType.Parallel:
                    case SuperWireType.Command:
                        result = ElectricalSystem.GetWireSizeHot();
                        break;
                    case SuperWireType.Neutral:
                        result = ElectricalSystem.GetWireSizeNeutral();
                        break;
                    case SuperWireType.Ground:
                        result = ElectricalSystem.GetWireSizeGround();
                        break;
                    case SuperWireType.Data:
                        result = ElectricalSystem.GetWireSizeData();
                        break;
                    case SuperWireType.Null:
                    default:
                        result = ElectricalSystem.GetWireSizeMax();
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Only the six power and control kinds count as electrical. Data and Null return false, so
        /// IsTypeElectrical and IsTypeData are never both true for one value.
        /// </summary>
        public static bool IsTypeElectrical(this SuperWireType type)
        {
            switch (type)
            {
                case SuperWireType.Hot:
                case SuperWireType.Parallel:
                case SuperWireType.Return:
                case SuperWireType.Neutral:
                case SuperWireType.Ground:
                case SuperWireType.Command:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsTypeData(this SuperWireType type)
        {
            switch (type)
            {
                case SuperWireType.Data:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Equals on an enum compares the underlying values, so this acts as an equality test
        /// against Null.
        /// </summary>
        public static bool IsTypeNull(this SuperWireType Type) => Type.Equals(SuperWireType.Null);

        public static bool IsTypeGround(this SuperWireType Type) => Type.Equals(SuperWireType.Ground);

        public static bool IsTypeNeutral(this SuperWireType Type) => Type.Equals(SuperWireType.Neutral);

        /// <summary>
        /// Counts Parallel and Command as return wires as well. A Command wire therefore passes
        /// this test even though TagName gives it "C" and not "R".
        /// </summary>
        public static bool IsTypeReturn(this SuperWireType Type) => Type.Equals(SuperWireType.Return) || Type.Equals(SuperWireType.Parallel) || Type.Equals(SuperWireType.Command);
    }
}
