/*
 * Looks up a button's text, image, tooltip and help strings from JSON. MasterDescription
 * deserializes a list of named entries and finds one by name, and that entry returns either a
 * matching per-language override or its own default fields. Both lookups compare with ToLower, so
 * matching ignores case.
 */
using System;

namespace zalrator.WireInConduit.Revit.Models.Description
{
    [Serializable]
    internal class ButtonDescription
    {
        public string Text { get; set; }
        public string Image { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public string Help { get; set; }
    }

    [Serializable]
    internal class LanguageButtonDescription : ButtonDescription
    {
        public string Language { get; set; }
    }

    [Serializable]
    internal class MasterDescription
    {
        public NameDescription[] Names { get; set; }

        public static MasterDescription New(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<MasterDescription>(json);
        }

        public string Serialize()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Returns null when no entry matches, and Names must be non-null. For example, asking for
        /// "run" finds an entry named "Run" and passes the language on to it.
        /// </summary>
        public ButtonDescription GetDescription(string name, string Language = "")
        {
            foreach (var item in Names)
            {
                if (item.Name.ToLower().Equals(name.ToLower()))
                {
                    return item.GetDescription(Language);
                }
            }
            return null;
        }
    }

    [Serializable]
    internal class NameDescription : ButtonDescription
    {
        public string Name { get; set; }
        public LanguageButtonDescription[] Languages { get; set; }

        public static NameDescription New(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<NameDescription>(json);
        }
        public string Serialize()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
        /// <summary>
        /// An empty Language skips the search and returns this entry's own fields. A language with
        /// no match, such as "de" when only "fr" exists, also falls back to this entry. Languages
        /// must be non-null whenever Language is non-empty.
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
