using zalrator.AppLoader.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace zalrator.AppLoader.Consoles
{
    /// <summary>
    /// AppConsole: sends each line of the Console output, error and Trace to the listeners (the console window)
    /// </summary>
    public static class AppConsole
    {
        private static readonly List<IConsoleTraceListener> listeners = new List<IConsoleTraceListener>();
        private static bool initialized;

        public static void AddListener(IConsoleTraceListener listener)
        {
            Initialize();
            lock (listeners) listeners.Add(listener);
        }

        public static void RemoveListener(IConsoleTraceListener listener)
        {
            lock (listeners) listeners.Remove(listener);
        }

        /// <summary>
        /// Show the console window
        /// </summary>
        public static void ConsoleWindow()
        {
            var view = new ConsoleView();
            AddListener(view);
            view.Closed += (s, e) => RemoveListener(view);
            view.Show();
        }

        private static void Initialize()
        {
            if (initialized) return;
            initialized = true;
            Console.SetOut(new LineWriter(Console.Out, text => Notify(listener => listener.OnConsoleOutLine(text))));
            Console.SetError(new LineWriter(Console.Error, text => Notify(listener => listener.OnErrorOutLine(text))));
            Trace.Listeners.Add(new LineTraceListener(text => Notify(listener => listener.OnDebugOutLine(text))));
        }

        private static void Notify(Action<IConsoleTraceListener> action)
        {
            IConsoleTraceListener[] current;
            lock (listeners) current = listeners.ToArray();
            foreach (var listener in current)
                action(listener);
        }

        private class LineWriter : TextWriter
        {
            private readonly TextWriter writer;
            private readonly Action<string> line;
            private readonly StringBuilder buffer = new StringBuilder();

            public LineWriter(TextWriter writer, Action<string> line)
            {
                this.writer = writer;
                this.line = line;
            }

            public override Encoding Encoding => writer.Encoding;

            public override void Write(char value)
            {
                writer.Write(value);
                if (value == '\n')
                {
                    line(buffer.ToString().TrimEnd('\r'));
                    buffer.Clear();
                }
                else
                    buffer.Append(value);
            }
        }

        private class LineTraceListener : TraceListener
        {
            private readonly Action<string> line;
            public LineTraceListener(Action<string> line) { this.line = line; }
            public override void Write(string message) => line(message);
            public override void WriteLine(string message) => line(message);
        }
    }
}
