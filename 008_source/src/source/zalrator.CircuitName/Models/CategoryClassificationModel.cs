/*
 * Presents a built-in category as a classification row for bindings. Its abbreviation is read from
 * and written to the document through CategoryStorageFactory on every access. Name comes from the
 * category object looked up once in the constructor, and ToolTip is kept only in memory.
 */
using Autodesk.Revit.DB;
using zalrator.CircuitName.Storages;
using System;

namespace zalrator.CircuitName.Models
{
    public class CategoryClassificationModel : NotifyPropertyBase, ILoadClassificationModel
    {
        private readonly Document document;
        private readonly Category category;
        private readonly BuiltInCategory buildInCategory;

        public CategoryClassificationModel(Document document, BuiltInCategory buildInCategory)
        {
            this.document = document;
            this.buildInCategory = buildInCategory;
            // Looked up once here; Name reads it on every get.
            category = Category.GetCategory(document, buildInCategory);
        }

        public string Name => category.Name;
        public string Abbreviation
        {
            get => GetAbbreviation();
            set
            {
                // Comparing with the stored value avoids writing to the document and raising
                // PropertyChanged when a binding sets the same text.
                if (string.Equals(Abbreviation, value, StringComparison.Ordinal)) return;
                SetAbbreviation(value);
                RefreshProperty(nameof(Abbreviation));
            }
        }
        /// <summary>
        /// Fixed label that marks this kind of row.
        /// </summary>
        public string Type => "Category";
        private void SetAbbreviation(string value)
        {
            new CategoryStorageFactory().Set(document, buildInCategory, value);
        }
        private string GetAbbreviation()
        {
            // A new factory is created on each call and nothing is cached, so every get reads the
            // document again.
            return new CategoryStorageFactory().Get(document, buildInCategory);
        }

        private string toolTip;
        public string ToolTip
        {
            get => toolTip;
            set
            {
                if (string.Equals(toolTip, value, StringComparison.Ordinal)) return;
                toolTip = value;
                RefreshProperty(nameof(ToolTip));
            }
        }
    }
}
