/*
 * Serializable holder for one button's display strings (caption, image, tooltip, long description
 * and help). Every field is a plain get/set string with no checks.
 */
using System;

namespace zalrator.WireInConduit.Revit.Models.Description
{
    [Serializable]
    public class ButtonDescription
    {
        private string m_text;
        public string Text { get => m_text; set => m_text = value; }

        private string m_image;
        public string Image { get => m_image; set => m_image = value; }

        private string m_toolTip;
        public string ToolTip { get => m_toolTip; set => m_toolTip = value; }

        private string m_longdescription;
        public string LongDescription { get => m_longdescription; set => m_longdescription = value; }

        private string m_help;
        public string Help { get => m_help; set => m_help = value; }
    }

}
