/*
 * Writes the current process name, id and debugger state to the console, and holds a helper that
 * reads the process's private working set in kilobytes.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Diagnostics;

namespace zalrator.AppLoader.Command.Internal
{
    [Transaction(TransactionMode.ReadOnly)]
    public class CommandPerformance
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            Process proc = Process.GetCurrentProcess();
            // The values are tab-separated. Debugger.IsAttached is true only while a managed
            // debugger is attached.
            Console.WriteLine($"{proc.ProcessName} \t {proc.Id} \t {Debugger.IsAttached}");
            return Result.Succeeded;
        }

        /// <summary>
        /// https://stackoverflow.com/questions/6472575/get-a-processs-working-set
        /// </summary>
        private int GetMemoSize()
        {
            Process p = Process.GetCurrentProcess();

            int kbStartMemory = 0;
            PerformanceCounter pc = new PerformanceCounter() { CategoryName = "Process", CounterName = "Working Set - Private", InstanceName = p.ProcessName };
            // NextValue returns bytes as a float. Convert.ToInt32 rounds it, then integer division
            // by 1024 gives whole kilobytes, so 5,242,880 bytes gives 5120.
            kbStartMemory = Convert.ToInt32(pc.NextValue()) / 1024;
            pc.Close();
            pc.Dispose();

            Console.WriteLine(kbStartMemory);
            Console.Error.WriteLine(kbStartMemory);
            return kbStartMemory;
        }
    }
}
