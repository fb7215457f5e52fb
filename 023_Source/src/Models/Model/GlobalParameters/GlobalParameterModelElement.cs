/*
 * Presents an element-id global parameter as the referenced Element. It also offers a Values list
 * of candidate elements, for example for a picker.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace zalrator.WireInConduit.Revit.Models.Model.GlobalParameters
{
    public class GlobalParameterModelElement : GlobalParameterModel
    {
        private List<Element> m_uniques = null;

        /// <summary>
        /// Values is built from the current Value. When an element is referenced, Values gets every
        /// element in the document of that element's runtime class, collected with OfClass. When
        /// none is referenced, Values holds a single null entry.
        /// </summary>
        public GlobalParameterModelElement(GlobalParameter globalParameter) : base(globalParameter)
        {
            {
                this.Values = new List<Element>();

                Document doc = GetGlobalParameter().Document;
                var value = Value;
                if (value != null)
                {
                    var elements = new FilteredElementCollector(doc).OfClass(value.GetType()).ToElements();
                    this.Values.AddRange(elements);
                }
                else
                {
                    this.Values.Add(Value);
                }
            }
        }

        public Type ValueType => typeof(List<object>);

        public List<Element> Values { get => m_uniques; set => m_uniques = value; }

        public Element Value
        {
            get
            {
                Element element = null;

                Document doc = GetGlobalParameter().Document;
                // Starts from the lookup of InvalidElementId. That result is replaced only when
                // the parameter holds an ElementIdParameterValue.
                element = doc.GetElement(ElementId.InvalidElementId);

                if (GetGlobalParameter().GetValue() is ElementIdParameterValue idValue)
                {
                    element = doc.GetElement(idValue.Value);
                }

                return element;
            }
            // Clearing the formula and writing the id are in separate try blocks, so a failed
            // clear still lets the write run. A null value throws on value.Id, and that is
            // swallowed too.
            set
            {
                try
                {
                    GetGlobalParameter().SetFormula("");
                }
                catch { }
                try
                {
                    GetGlobalParameter().SetValue(new ElementIdParameterValue(value.Id));
                }
                catch { }
            }
        }
    }
}
