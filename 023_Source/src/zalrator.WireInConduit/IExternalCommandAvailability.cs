using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Diagnostics.CodeAnalysis;

namespace zalrator.WireInConduit
{
    /// <summary>
    /// Base class for commands availability project.
    /// </summary>
    [Obsolete("Use IExternalCommandAvailability instead.")]
    public class IExternalCommandAvailabilityProject : IExternalCommandAvailability
    {
        /// <summary>
        /// When implemented, this API determines whether a command should be available based
        /// on the context currently shown by Revit and any optional criteria you add to the implementation.
        /// </summary>
        /// <param name="applicationData">Unique identifiers of an element</param>
        /// <param name="selectedCategories">Categories associated with all Elements in the current Revit session.</param>
        /// <returns>True when command is available, false when not.</returns>
        public virtual bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // If any check throws, the exception is swallowed and the command is still reported
            // available.
            try
            {
                // The command is only available with an open project document. Family documents
                // are refused.
                if (applicationData.ActiveUIDocument == null) return false;
                if (applicationData.ActiveUIDocument.Document == null) return false;
                if (applicationData.ActiveUIDocument.Document.IsFamilyDocument) return false;
            }
            catch (Exception)
            {

            }
            return true;
        }

    }

    /// <summary>
    /// Extension for <see cref="IExternalCommandAvailability"/> take the <see cref="UIApplication"/> argument.
    /// </summary>
    public static class IExternalCommandAvailabilityExtension
    {
        /// <summary>
        /// When implemented, this API determines whether a command should be available based
        /// on the context currently shown by Revit and any optional criteria you add to the implementation.
        /// </summary>
        /// <param name="availability"><see cref="IExternalCommandAvailability"/> implemented.</param>
        /// <param name="applicationData">Unique identifiers of an element</param>
        /// <returns>True when command is available, false when not.</returns>
        public static bool IsCommandAvailableProject(this IExternalCommandAvailability availability, UIApplication applicationData)
        {
            // This repeats IExternalCommandAvailabilityProject.IsCommandAvailable for callers that
            // hold only the UIApplication. The availability instance and its categories are not
            // consulted.
            try
            {
                if (applicationData.ActiveUIDocument == null) return false;
                if (applicationData.ActiveUIDocument.Document == null) return false;
                if (applicationData.ActiveUIDocument.Document.IsFamilyDocument) return false;
            }
            catch (Exception)
            {

            }
            return true;
        }
    }
}
