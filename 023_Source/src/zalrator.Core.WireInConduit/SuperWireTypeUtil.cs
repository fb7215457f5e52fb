/*
 * Translates a SuperWireType value into what the rest of the program shows or needs for that wire:
 * a tag string from StringTable, a display Color, a wire size string read from a Revit
 * ElectricalSystem, and yes/no tests for groups of types. Every method is a stateless extension on
 * the enum and works on its own, so the methods can be called in any order. The only changing
 * value is GetColor, which makes a fresh Random on each call for three of the types. Values not
 * named in a switch, such as Null, fall through to each switch's default.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;
using App.ConnectorTools;
using Resources;
using System;

namespace zalrator.WireInConduit
{
    public static class SuperWireTypeUtil
    {
        /// <summary>
        /// Data and Null have no case of their own, so both, like any other unnamed value, get the
        /// same fallback string as the default branch.
        /// </summary>
        public static string TagName(this SuperWireType type)
        {
            switch (type)
            {
                case SuperWireType.Hot:
                    return StringTable.Text108();

                case SuperWireType.Parallel:
                    return StringTable.Text109();

                case SuperWireType.Command:
                    return StringTable.Text110();

                case SuperWireType.Return:
                    return StringTable.Text111();

                case SuperWireType.Neutral:
                    return StringTable.Text112();

                case SuperWireType.Ground:
                    return StringTable.Text113();

                // Text9 is also the starting value in both size methods below, so an unnamed type
                // here and a missing ElectricalSystem there give the same string.
                default:
                    return StringTable.Text9();
            }
        }

        /// <summary>
        /// Hot, Neutral, Ground and Data always get the same fixed RGB values, while Command,
        /// Parallel and Return get a random shade that differs between calls.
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
                // Next(64) yields 0 to 63, so c lies between 128 and 191 and always fits in a
                // byte; for example a draw of 10 gives c = 138 and the colour (138, 138, 0). The
                // same range is used for Parallel and Return below, only the channels that carry c
                // change.
                case SuperWireType.Command:
                    {
                        var c = (byte)(128 + new Random().Next(64));
                        return new Color(c, c, 0);
                    }
                case SuperWireType.Parallel:
                    {
                        var c = (byte)(128 + new Random().Next(64));
                        return new Color(0, c, c);
                    }
                case SuperWireType.Return:
                    {
                        var c = (byte)(128 + new Random().Next(64));
                        return new Color(c, 0, c);
                    }
                case SuperWireType.Data:
                    return new Color(200, 70, 255);
                // Null and any value not listed come out as mid grey.
                default:
                    return new Color(128, 128, 128);
            }
        }

        #region SizeName

        /// <summary>
        /// Recover SizeName from 'ElectricalSystem'
        /// </summary>
        /// <param name="ElectricalSystem">ElectricalSystem</param>
        /// <param name="type">SuperWireType</param>
        /// <returns>Name</returns>
        public static string SizeNameString(this SuperWireType type, ElectricalSystem ElectricalSystem)
        {
            // This fallback is returned unchanged when ElectricalSystem is null, whatever the type
            // is.
            var SizeName = StringTable.Text9();
            if (ElectricalSystem != null)
            {
                switch (type)
                {
                    // Hot and the three switched-conductor types all take the system's hot wire
                    // size, so they can't differ in size from one another.
                    case SuperWireType.Hot:
                    case SuperWireType.Parallel:
                    case SuperWireType.Return:
                    case SuperWireType.Command:
                        SizeName = ElectricalSystemExtensions.GetHotWireSize(ElectricalSystem);
                        break;
                    case SuperWireType.Ground:
                        SizeName = ElectricalSystemExtensions.GetGroundWireSize(ElectricalSystem);
                        break;
                    case SuperWireType.Neutral:
                        SizeName = ElectricalSystemExtensions.GetNeutralWireSize(ElectricalSystem);
                        break;
                    // Data wires take a type description from the system rather than a conductor
                    // size.
                    case SuperWireType.Data:
                        SizeName = ElectricalSystemExtensions.GetWireTypeDescription(ElectricalSystem);
                        break;
                    // Null and any unnamed value get the system's formatted wire type string
                    // instead of a single size.
                    case SuperWireType.Null:
                    default:
                        SizeName = ElectricalSystemExtensions.FormatWireType(ElectricalSystem);
                        break;
                }
            }
            return SizeName;
        }

        /// <summary>
        /// Recover SizeName from 'ElectricalSystem'
        /// </summary>
        /// <param name="ElectricalSystem">ElectricalSystem</param>
        /// <param name="type">SuperWireType</param>
        /// <returns>Name</returns>
        public static string SizeName(this SuperWireType type, ElectricalSystem ElectricalSystem)
        {
            // The steps here match SizeNameString case for case, so for the same type and system
            // both methods return the same string.
            var SizeName = StringTable.Text9();
            if (ElectricalSystem != null)
            {
                switch (type)
                {
                    case SuperWireType.Hot:
                    case SuperWireType.Parallel:
                    case SuperWireType.Return:
                    case SuperWireType.Command:
                        SizeName = ElectricalSystemExtensions.GetHotWireSize(ElectricalSystem);
                        break;
                    case SuperWireType.Ground:
                        SizeName = ElectricalSystemExtensions.GetGroundWireSize(ElectricalSystem);
                        break;
                    case SuperWireType.Neutral:
                        SizeName = ElectricalSystemExtensions.GetNeutralWireSize(ElectricalSystem);
                        break;
                    case SuperWireType.Data:
                        SizeName = ElectricalSystemExtensions.GetWireTypeDescription(ElectricalSystem);
                        break;
                    case SuperWireType.Null:
                    default:
                        SizeName = ElectricalSystemExtensions.FormatWireType(ElectricalSystem);
                        break;
                }
            }
            return SizeName;
        }
        #endregion SizeName

        #region IsType
        /// <summary>
        /// Verify if the SuperWireType is electrical type 
        /// </summary>
        /// <param name="type">SuperWireType</param>
        /// <returns><b>False</b> if is SuperWireType.Null, SuperWireType.Data</returns>
        public static bool IsTypeElectrical(this SuperWireType type)
        {
            // Exactly the six conductor types give true; Data, Null and any other value give
            // false, so a type can test true for at most one of this method and IsTypeData.
            switch (type)
            {
                case SuperWireType.Hot:
                case SuperWireType.Parallel:
                case SuperWireType.Command:
                case SuperWireType.Return:
                case SuperWireType.Neutral:
                case SuperWireType.Ground:
                    return true;
                default:
                    return false;
            }
        }


        /// <summary>
        /// Verify if the SuperWireType is data type 
        /// </summary>
        /// <param name="type">SuperWireType</param>
        /// <returns><b>True</b> if is SuperWireType.Data</returns>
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
        /// The remaining tests compare against one or a few enum values and have no side effects.
        /// </summary>
        public static bool IsTypeNull(this SuperWireType Type)
        {
            return (Type.Equals(SuperWireType.Null));
        }

        public static bool IsTypeGround(this SuperWireType Type)
        {
            return (Type.Equals(SuperWireType.Ground));
        }

        public static bool IsTypeNeutral(this SuperWireType Type)
        {
            return (Type.Equals(SuperWireType.Neutral));
        }

        /// <summary>
        /// Verify if the SuperWireType is return type 
        /// </summary>
        /// <param name="type">SuperWireType</param>
        /// <returns><b>True</b> if is SuperWireType.Return, SuperWireType.Parallel, SuperWireType.Command</returns>
        public static bool IsTypeReturn(this SuperWireType Type)
        {
            // Hot is not included, so IsTypeReturn is true only for the three switched-conductor
            // types, all of which IsTypeElectrical also accepts.
            return (Type.Equals(SuperWireType.Return) || Type.Equals(SuperWireType.Parallel) || Type.Equals(SuperWireType.Command));
        }

        #endregion IsType
    }
}
