/*
 * Fills in a window's poles and voltage fields through UI Automation and can confirm the window
 * with the control whose automation id is "1". The constructor stores the values first and then
 * passes Revit's application window and ProcessRevitWindow to the base Initialize, so the values
 * are in place before any callback runs. ProcessRevitWindow calls Dispose before anything else. It
 * leaves the window untouched when no voltage was given.
 */
using Autodesk.Revit.Exceptions;
using Autodesk.Windows;
using zalrator.Automation;
using System;
using System.Windows.Automation;

namespace zalrator.ElectricalUtils.Automation
{
    public class RevitAutomationElectricalInterceptor : WindowAutomationInterceptor
    {
        public string Poles { get; private set; }
        public string Voltage { get; private set; }

        private void ProcessRevitWindow(AutomationElement element)
        {
            Dispose();

            if (string.IsNullOrEmpty(Voltage)) return;

            // Poles defaults to "1" only when a voltage exists, because an empty voltage has
            // already returned.
            if (string.IsNullOrEmpty(Poles))
                Poles = "1";

            try
            {
                var childs = element.GetAllChilds();

                var name = childs.FindFirstAutomationId("2217");
                var controlPoles = childs.FindFirstAutomationId("2218");
                var controlNominalVoltage = childs.FindFirstAutomationId("2219");
                var ok = childs.FindFirstAutomationId("1");

                // A false Invoke still counts as success if the field already shows the wanted
                // value, e.g. Poles "1" against a field reading "1".
                var polesUpdated = controlPoles.Invoke(Poles);
                if (!polesUpdated)
                {
                    if (controlPoles.GetValue() as string == Poles)
                        polesUpdated = true;
                }

                var voltageUpdated = controlNominalVoltage.Invoke(Voltage);
                if (!voltageUpdated)
                {
                    if (controlNominalVoltage.GetValue() as string == Voltage)
                        voltageUpdated = true;
                }

                // OK is invoked only when both fields are confirmed and PressOk is true; otherwise
                // nothing is pressed.
                var okUpdated = voltageUpdated && polesUpdated && PressOk;
                if (okUpdated)
                {
                    ok.Invoke();
                }
            }
            catch (Exception ex)
            {
                // Errors are reported here, not rethrown, so they do not propagate out of the
                // callback.
                Revit.Debug.DebugUtilities.ShowDevelopment(ex);
            }

        }

        public bool PressOk { get; private set; } = true;

        public RevitAutomationElectricalInterceptor(string voltage = null, string poles = null, bool pressOk = true)
        {
            this.Voltage = voltage;
            this.Poles = poles;
            this.PressOk = pressOk;
            Initialize(Autodesk.Windows.ComponentManager.ApplicationWindow, ProcessRevitWindow);
        }
    }
}
