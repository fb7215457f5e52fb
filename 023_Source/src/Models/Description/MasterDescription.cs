/*
 * Root of the description tree. It holds the named entries, finds one by name and lets the matched
 * NameDescription choose the language.
 */
using System;

namespace zalrator.WireInConduit.Revit.Models.Description
{
    [Serializable]
    public class MasterDescription
    {
        private NameDescription[] m_names;
        public NameDescription[] Names { get => m_names; set => m_names = value; }

        /// <summary>
        /// Names are compared in lower case, and the first match wins. An unknown name returns
        /// null. The default empty Language makes the match return its own default texts.
        /// </summary>
        public ButtonDescription GetDescription(string name, string Language = "")
        {
            foreach (var description in Names)
            {
                if (description.Name.ToLower().Equals(name.ToLower()))
                {
                    return description.GetDescription(Language);
                }
            }
            return null;
        }
    }
}
