/*
 * Wraps Revit's external command entry point so subclasses implement only a one-argument Execute.
 * Separately, classifies command types by the marker interfaces they implement.
 */
using App.ConnectorTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Reflection;

namespace zalrator.WireInConduit
{
    public abstract class ExternalCommand : IExternalCommand
    {
        /// <summary>
        /// Base external command constructor
        /// </summary>
        protected ExternalCommand()
        {
        }

        public abstract Result Execute(ExternalCommandData commandData);

        /// <summary>
        /// Revit calls this three-argument overload. message and elements are ignored, and any
        /// exception from the subclass is passed to ErrorReporter.Report and turned into
        /// Result.Failed.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                return this.Execute(commandData);
            }
            catch (Exception ex)
            {
                ErrorReporter.Report(ex, null);
                return Result.Failed;
            }
        }
    }


    public static class IExternalCommandUtil
    {
        /// <summary>
        /// Checks run in the order Full, Hidden, Public, so a type implementing several marker
        /// interfaces gets the first match. For example, a type implementing both Hidden and Public
        /// yields Hidden, and a type implementing none yields Null.
        /// </summary>
        public static IExternalCommandLevel Level(Type type)
        {
            if (typeof(IExternalCommandFull).IsAssignableFrom(type))
            {
                return IExternalCommandLevel.Full;
            }
            if (typeof(IExternalCommandHidden).IsAssignableFrom(type))
            {
                return IExternalCommandLevel.Hidden;
            }
            if (typeof(IExternalCommandPublic).IsAssignableFrom(type))
            {
                return IExternalCommandLevel.Public;
            }
            return IExternalCommandLevel.Null;
        }

        public static bool HasSeparator(Type type)
        {
            return typeof(IExternalCommandSeparator).IsAssignableFrom(type);
        }

        /// <summary>
        /// LevelNull is true exactly when none of the three level interfaces is assignable from the
        /// type.
        /// </summary>
        public static bool LevelNull(Type type)
        {
            return Level(type).Equals(IExternalCommandLevel.Null);
        }
    }
}
