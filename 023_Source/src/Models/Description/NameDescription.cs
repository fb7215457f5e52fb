/*
 * One named button description. Its inherited fields are the default texts, and Languages holds
 * optional overrides for each language.
 */
using System;

namespace zalrator.WireInConduit.Revit.Models.Description
{
    [Serializable]
    public class NameDescription : ButtonDescription
    {
        private string m_name;
        public string Name { get => m_name; set => m_name = value; }

        private LanguageButtonDescription[] m_languages;
        public LanguageButtonDescription[] Languages { get => m_languages; set => m_languages = value; }


        /// <summary>
        /// An empty Language skips the search and returns this object. Otherwise the first language
        /// matching without regard to case wins, so "EN" matches "en". When nothing matches, this
        /// object's default texts are returned. A null Languages array throws only when Language is
        /// not empty.
        /// </summary>
        public ButtonDescription GetDescription(string Language)
        {
            if (Language != string.Empty)
            {
                foreach (var item in Languages)
                {
                    if (item.Language.ToLower().Equals(Language.ToLower()))
                    {
                        return item;
                    }
                }
            }
            return this;
        }

    }
}
