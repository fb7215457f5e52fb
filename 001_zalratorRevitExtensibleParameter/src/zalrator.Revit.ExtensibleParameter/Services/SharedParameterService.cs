/*
 * Looks up, creates and deletes shared parameters that are bound in a document. Lookup walks the
 * document's ParameterBindings, turns each bound definition into its element, and keeps only those
 * that are SharedParameterElement. A setting is matched by its GUID, and a plain string by its
 * lowercased name. The Create overloads build a CategorySet from BuiltInCategory values and hand
 * it, along with the other settings, to CreateSharedParameter. The internal overloads always pass
 * true for the user-modifiable flag and discard the result.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.Revit.ExtensibleParameter.Services
{
    /// <summary>
    /// SharedParameterService
    /// </summary>
    public partial class SharedParameterService
    {
        public IList<SharedParameterElement> Select(Document document)
        {
            // Bindings can hold definitions whose element is not a SharedParameterElement, and
            // GetElement can return null; both fail the type test and are dropped.
            return SelectSharedParameterElements(document)
                .Where(e => e is SharedParameterElement)
                .Cast<SharedParameterElement>()
                .ToList();
        }
        public SharedParameterElement Select(Document document, string name)
        {
            // Case-insensitive match: the search name is lowercased once and each element name on
            // every comparison; the first match wins, and null is returned when there is none.
            name = name.ToLower();
            return Select(document)
                .FirstOrDefault(e => e.Name.ToLower().Equals(name));
        }
        public SharedParameterElement Select(Document document, Guid guid)
        {
            return Select(document)
                .FirstOrDefault(e => e.GuidValue.Equals(guid));
        }
        /// <summary>
        /// Matches by GUID rather than by name, so a setting whose Name differs from the element's
        /// name still finds the same parameter.
        /// </summary>
        public SharedParameterElement Select(Document document, SharedParameterSetting sharedParameterSetting)
        {
            return Select(document, sharedParameterSetting.Guid);
        }

        public bool Create(Document document, SharedParameterSetting sharedParameterSetting)
        {
            // Categories must not be null; each BuiltInCategory is resolved through the document's
            // category settings before it is added to the set.
            var categorySet = document.Application.Create.NewCategorySet();
            foreach (var bic in sharedParameterSetting.Categories)
            {
                var category = document.Settings.Categories.get_Item(bic);
                categorySet.Insert(category);
            }
            // The bool from CreateSharedParameter becomes this method's result.
            return CreateSharedParameter(document,
                sharedParameterSetting.Name,
                sharedParameterSetting.Type,
                sharedParameterSetting.Group,
                categorySet,
                sharedParameterSetting.Description,
                sharedParameterSetting.Instance,
                sharedParameterSetting.Guid,
                sharedParameterSetting.UserModifiable);
        }

        /// <summary>
        /// Single-category form of the array overload below; the new parameter is always
        /// user-modifiable.
        /// </summary>
        internal void Create(Document document, string name,
            ForgeParameterType type, ForgeGroupType group, BuiltInCategory builtInCategory, string description = "", bool instance = true, Guid guid = default)
        {
            var categorySet = document.Application.Create.NewCategorySet();
            var category = document.Settings.Categories.get_Item(builtInCategory);
            categorySet.Insert(category);

            CreateSharedParameter(document, name, type, group, categorySet, description, instance, guid, true);
        }

        internal void Create(Document document, string name,
            ForgeParameterType type, ForgeGroupType group, BuiltInCategory[] builtInCategories, string description = "", bool instance = true, Guid guid = default)
        {
            var categorySet = document.Application.Create.NewCategorySet();
            foreach (var builtInCategory in builtInCategories)
            {
                var category = document.Settings.Categories.get_Item(builtInCategory);
                categorySet.Insert(category);
            }

            CreateSharedParameter(document, name, type, group, categorySet, description, instance, guid, true);
        }

        /// <summary>
        /// Looks the parameter up by the setting's GUID and returns an empty list when it is not
        /// found.
        /// </summary>
        public ICollection<ElementId> Delete(Document document, SharedParameterSetting sharedParameterSetting)
        {
            var globalParameter = Select(document, sharedParameterSetting.Guid);
            if (globalParameter != null)
                return Delete(document, globalParameter);

            return new List<ElementId>();
        }
        public ICollection<ElementId> Delete(Document document, SharedParameterElement sharedParameterElement)
        {
            return document.Delete(sharedParameterElement.Id);
        }

        IList<Element> SelectSharedParameterElements(Document document)
        {
            var enums = new List<Element>();

            // Reset places the iterator before the first entry, so the first MoveNext reaches the
            // first binding.
            var iter = document.ParameterBindings.ForwardIterator();
            iter.Reset();
            while (iter.MoveNext())
            {
                // The binding key is cast to InternalDefinition because that type exposes the Id
                // of the parameter's element.
                var key = iter.Key as InternalDefinition;
                enums.Add(document.GetElement(key.Id));
            }
            return enums;
        }

    }
}
