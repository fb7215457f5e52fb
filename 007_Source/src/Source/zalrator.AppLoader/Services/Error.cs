using System;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// Error: writes the errors of the loader in the error output (the console window shows it)
    /// </summary>
    public static class Error
    {
        public enum ErrorLevel
        {
            ShowError,
        }

        public static void WriteLine(string message, ErrorLevel errorLevel)
        {
            if (errorLevel == ErrorLevel.ShowError)
                Console.Error.WriteLine($"Error: {message}");
        }

        public static void WriteLine(string message, Exception exception, ErrorLevel errorLevel)
        {
            WriteLine($"{message}: {exception.GetType().Name}: {exception.Message}", errorLevel);
        }
    }
}
