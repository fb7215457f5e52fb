/*
 * Brings an existing shared parameter's category binding into line with a SharedParameterSetting,
 * or creates the parameter when its GUID is not found in the document. Only ElementBinding
 * bindings are changed. The result is true when a parameter was created or rebound; it is false
 * when nothing changed or the definition is not bound.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.ExtensibleParameter.Services
{
    /// <summary>
    /// SharedParameterServiceExtension
    /// </summary>
    public static class SharedParameterServiceExtension
    {
        /// <summary>
        /// CreateOrUpdate <see cref="SharedParameterSetting"/>
        /// </summary>
        /// <param name="service"></param>
        /// <param name="document"></param>
        /// <param name="sharedParameterSetting"></param>
        /// <returns><c>True</c> value if the <see cref="SharedParameterSetting"/> is changed.</returns>
        public static bool CreateOrUpdate(this SharedParameterService service,
            Document document,
            SharedParameterSetting sharedParameterSetting)
        {
            var sharedParameterElement = service.Select(document, sharedParameterSetting);
            if (sharedParameterElement == null)
                return service.Create(document, sharedParameterSetting);

            var definition = sharedParameterElement.GetDefinition();

            var parameterBinding = document.ParameterBindings;
            if (parameterBinding.Contains(definition))
            {
                if (parameterBinding.get_Item(definition) is ElementBinding elementBinding)
                {
                    // Category ids are compared as sets, so order and duplicates are ignored: a
                    // setting of [Doors, Walls, Walls] matches an existing Walls+Doors binding,
                    // and false is returned.
                    var currentCategoryIds = elementBinding.Categories.OfType<Category>().Select(e => e.Id).ToHashSet();
                    var nextCategoryIds = sharedParameterSetting.Categories.Select(e => new ElementId(e)).ToHashSet();

                    if (currentCategoryIds.SetEquals(nextCategoryIds))
                        return false;

                    // The existing categories are cleared first, so categories missing from the
                    // setting are removed rather than kept.
                    elementBinding.Categories.Clear();

                    foreach (var bic in sharedParameterSetting.Categories)
                    {
                        elementBinding.Categories.Insert(Category.GetCategory(document, bic));
                    }

                    // ReInsert replaces the binding and applies the setting's group; its result is
                    // returned.
                    return parameterBinding.ReInsert(definition, elementBinding, sharedParameterSetting.Group);
                }
            }
            return false;
        }

        /// <summary>
        /// Local helper that builds a HashSet from any sequence for the set comparison above.
        /// </summary>
        static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
        {
            return new HashSet<T>(source);
        }
    }
}
