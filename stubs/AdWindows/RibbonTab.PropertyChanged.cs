// Part of the stand-in for Autodesk Revit: AdWindows' ribbon tab tells of changes to its properties (Revit's ribbon
// window changes them as the user works; the stand-in has no window, so nothing in it changes them yet).
using System.ComponentModel;

namespace Autodesk.Windows
{
    public partial class RibbonTab : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
