/*
 * Inspects and drives Revit's main window through UI Automation, running each step synchronously
 * on the ribbon control's dispatcher via RevitDispatcher.Run. Execute makes three passes in order,
 * and each pass starts again from the application window handle. The first prints the text of
 * descendants that mention "Circuit" or "Switch ". The second prints two elements looked up by
 * automation id and invokes the system-group one. The third invokes the element with id "2243" if
 * it is found and enabled. ShowChilds is a separate recursive printer that Execute does not call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using zalrator.Automation;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Automation;

namespace zalrator.ElectricalUtils.Automation.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class CommandAutomation : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            var uiapp = commandData.Application;

            RevitDispatcher.Run(() =>
            {
                var element = AutomationElement.FromHandle(ComponentManager.ApplicationWindow);

                var elements = element.GetAllChilds<InvokePattern>();
                foreach (var el in elements)
                {
                    var s = el.AsString(true);

                    // Case-insensitive substring test; the trailing space in "Switch " means text
                    // reading only "Switchboard" does not match, while "Switch System" does.
                    if (s.IndexOf("Circuit", StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        Console.WriteLine(s);
                    }
                    else if (s.IndexOf("Switch ", StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        Console.WriteLine(s);
                    }
                }
            });

            RevitDispatcher.Run(() =>
            {
                var element = AutomationElement.FromHandle(ComponentManager.ApplicationWindow);

                var ParameterOnPlacement = element.FindFirstAutomationId("2243");
                Console.WriteLine(ParameterOnPlacement?.AsString(true));
                var elec = element.FindFirstAutomationId("ID_RBS_CREATE_SYSTEM_GROUP");
                Console.WriteLine(elec?.AsString(true));
                elec.Invoke();
            });
            RevitDispatcher.Run(() =>
            {
                var element = AutomationElement.FromHandle(ComponentManager.ApplicationWindow);
                var childs = element.GetAllChilds<InvokePattern>();


                var name = childs.FirstOrDefault(e => e.GetAutomationId() == "2243");
                var control = childs.FirstOrDefault(e => e.GetAutomationId() == "2137");
                if (name is null) return false;
                // && short-circuits, so Invoke runs only when IsEnabled is true; the bool goes
                // back through Run<T>, but Execute does not use it and reports Succeeded.
                return name.IsEnabled() && name.Invoke();
            });
            return Result.Succeeded;
        }

        public static void ShowChilds(AutomationElement element, string name, string step = null)
        {
            // The type pattern is false for null, so a null element ends the recursion here.
            if (element is not AutomationElement)
                return;
            if (step is null)
                step = string.Empty;

            var childs = element.FindChilds();

            foreach (var el in childs)
            {
                
                var s = el.AsString(true);
                if (s.Contains(name))
                    Console.WriteLine(step + s);

                // Recurses into every child whether or not it matched, adding one tab per level,
                // so a match three levels below the starting element is printed after two tabs.
                ShowChilds(el, name, step + "\t");
            }
        }

    }
}
