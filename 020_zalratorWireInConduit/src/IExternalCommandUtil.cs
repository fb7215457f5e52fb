/*
 * Classifies a command type by the marker interfaces it implements. Level maps the type to an
 * IExternalCommandLevel, HasSeparator checks for the separator marker, and LevelNull reports
 * whether no level marker applies.
 */
using Autodesk.Revit.UI;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// IExternalCommandUtil
    /// </summary>
    public static class IExternalCommandUtil
    {
        /// <summary>
        /// Level
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IExternalCommandLevel Level(System.Type type)
        {
            // The checks run in the order Full, Hidden, Public, and the first match wins. For
            // example, a type implementing both the Full and Public markers gets Full.
            if (typeof(IExternalCommandFull).IsAssignableFrom(type))
                return IExternalCommandLevel.Full;

            if (typeof(IExternalCommandHidden).IsAssignableFrom(type))
                return IExternalCommandLevel.Hidden;

            if (typeof(IExternalCommandPublic).IsAssignableFrom(type))
                return IExternalCommandLevel.Public;

            // This is reached when no marker matches, including for a null type, because
            // IsAssignableFrom(null) returns false.
            return IExternalCommandLevel.Null;
        }

        /// <summary>
        /// HasSeparator
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool HasSeparator(System.Type type)
        {
            return typeof(IExternalCommandSeparator).IsAssignableFrom(type);
        }

        /// <summary>
        /// LevelNull
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool LevelNull(System.Type type)
        {
            // LevelNull is true only when Level found none of the three markers.
            return Level(type).Equals(IExternalCommandLevel.Null);
        }
    }
}
