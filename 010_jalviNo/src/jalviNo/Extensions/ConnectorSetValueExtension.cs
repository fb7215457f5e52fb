/*
 * Assigns a connector's radius, width or height while the thread's current culture is switched to
 * "en". The previous culture is restored when the using block ends, including when the assignment
 * throws. TrySetRadius wraps the radius setter and turns any failure into a false result.
 */
using Autodesk.Revit.DB;
using System;
using System.Globalization;

namespace jalviNo.Extensions
{
    public static class ConnectorSetValueExtension
    {
        public static void SetRadius(this Connector connector, double radius)
        {
            using (new CultureInfoChanger("en"))
            {
                connector.Radius = radius;
            }
        }

        public static bool TrySetRadius(this Connector connector, double radius)
        {
            try
            {
                SetRadius(connector, radius);
                return true;
            }
            catch
            {
                // The catch has no exception type, so it catches every exception; the caller only
                // learns that the radius was not applied.
                return false;
            }
        }

        public static void SetWidth(this Connector connector, double width)
        {
            using (new CultureInfoChanger("en"))
            {
                connector.Width = width;
            }
        }
        public static void SetHeight(this Connector connector, double height)
        {
            using (new CultureInfoChanger("en"))
            {
                connector.Height = height;
            }
        }

        public class CultureInfoChanger : IDisposable
        {
            private readonly CultureInfo CultureInfo;
            public CultureInfoChanger(string name = "en")
            {
                // Captures the culture that was active before the switch so Dispose can put it
                // back, which makes the constructor and Dispose a pair that must run inside a
                // using block.
                CultureInfo = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo(name);
            }
            public void Dispose()
            {
                CultureInfo.CurrentCulture = CultureInfo;
            }
        }
    }
}
