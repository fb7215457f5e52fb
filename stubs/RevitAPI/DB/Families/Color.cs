// Part of the stand-in for Autodesk Revit: colours.
namespace Autodesk.Revit.DB
{
    public partial class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; IsValid = true; }
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public bool IsValid { get; }
        public static Color InvalidColorValue => new Color();
        Color() { }
    }
}
