/*
 * Extension setters for connector radius, width and height that run each assignment with the
 * thread's current culture switched to "en" through CultureScope and restored afterwards.
 * TrySetRadius wraps SetRadius and reports any exception as false instead of throwing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using System;
using System.Globalization;

namespace CableTrayConduit
{
    internal static class ConnectorSizeExtensions
    {
        #region Radius

        /// <summary>
        /// Radius with fixed culture
        /// </summary>
        public static void SetRadius(this Autodesk.Revit.DB.Connector connector, double value)
        {
            // The using declaration disposes the scope at method exit, so the previous culture is
            // restored even when the setter throws.
            using var cultureInfo = new CultureScope();
            connector.Radius = value;
        }

        /// <summary>
        /// Radius with fixed culture
        /// </summary>
        public static bool TrySetRadius(this Autodesk.Revit.DB.Connector connector, double value)
        {
            try
            {
                SetRadius(connector, value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Width

        /// <summary>
        /// Width with fixed culture
        /// </summary>
        public static void SetWidth(this Autodesk.Revit.DB.Connector connector, double value)
        {
            using var cultureInfo = new CultureScope();
            connector.Width = value;
        }
        #endregion

        #region Height

        /// <summary>
        /// Height with fixed culture
        /// </summary>
        public static void SetHeight(this Autodesk.Revit.DB.Connector connector, double value)
        {
            using var cultureInfo = new CultureScope();
            connector.Height = value;
        }

        #endregion

        #region CultureScope

        /// <summary>
        /// Only CurrentCulture is changed, not CurrentUICulture; nested scopes restore the right
        /// culture only when disposed in reverse order of creation.
        /// </summary>
        public class CultureScope : IDisposable
        {
            private readonly CultureInfo cultureTemp;
            public CultureScope(string culture = "en")
            {
                // Captured before it is replaced so Dispose can put it back.
                cultureTemp = System.Globalization.CultureInfo.CurrentCulture;
                System.Globalization.CultureInfo.CurrentCulture = new CultureInfo(culture);
            }

            public void Dispose()
            {
                System.Globalization.CultureInfo.CurrentCulture = cultureTemp;
            }
        }
        #endregion
    }
}
