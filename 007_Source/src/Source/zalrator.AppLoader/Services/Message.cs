using System;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// Message: writes the messages of the loader in the output (the console window shows it)
    /// </summary>
    public static class Message
    {
        public enum MessageLevel
        {
            ShowMessage,
        }

        public static void WriteLine(string message, MessageLevel messageLevel)
        {
            if (messageLevel == MessageLevel.ShowMessage)
                Console.WriteLine(message);
        }
    }
}
