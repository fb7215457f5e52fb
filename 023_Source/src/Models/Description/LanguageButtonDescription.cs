/*
 * Adds a language key to a button description, so one button can carry a separate set of texts for
 * each language.
 */
using System;

namespace zalrator.WireInConduit.Revit.Models.Description
{
    [Serializable]
    public class LanguageButtonDescription : ButtonDescription
    {
        /// <summary>
        /// NameDescription.GetDescription matches this key without regard to case.
        /// </summary>
        private string m_language;
        public string Language { get => m_language; set => m_language = value; }

    }
}
