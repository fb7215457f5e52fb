/*
 * Receives text lines grouped by source: console output, error output and debug output.
 */
namespace zalrator.AppLoader.Consoles
{
    public interface IConsoleTraceListener
    {
        void OnConsoleOutLine(string text);
        void OnErrorOutLine(string text);
        void OnDebugOutLine(string text);
    }
}
