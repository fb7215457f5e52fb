using System.Windows.Forms;

namespace zalrator.ElectricalUtils.Revit.Extensions
{
    public static class KeyboardUtils
    {
        /// <summary>
        /// Whether Shift or Ctrl is held down (false when there is no keyboard to read, as without a display).
        /// </summary>
        public static bool IsShiftOrCtrlDown()
        {
            try
            {
                return (Control.ModifierKeys & (Keys.Shift | Keys.Control)) != Keys.None;
            }
            catch
            {
                return false;
            }
        }
    }
}
