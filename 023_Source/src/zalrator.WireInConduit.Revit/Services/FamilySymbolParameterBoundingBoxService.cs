/*
 * Measures and caches the bounding box a family type's geometry takes for integer values of one of
 * its parameters, without editing the real type. Get keeps one shared cache and empties it when
 * the caller's document differs from the one it was filled from. Create does the measuring: inside
 * a SubTransaction it duplicates the type, resets its parameters, and steps the integer parameter
 * through a short run of values, regenerating and reading the box each time. It then deletes the
 * copy. Revit only allows a SubTransaction inside an open Transaction, so Get must be called while
 * one is running.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Services
{
    public class FamilySymbolParameterBoundingBoxService
    {
        public static FamilySymbolParameterBoundingBoxService Instance { get => instance; }
        private static readonly FamilySymbolParameterBoundingBoxService instance = new FamilySymbolParameterBoundingBoxService();
        private Document document;
        /// <summary>
        /// Cache from family id to (parameter value to bounding box). All types of one family share
        /// an inner map, so a value measured on one type is returned for its siblings too.
        /// </summary>
        Dictionary<ElementId, Dictionary<int, BoundingBoxXYZ>> dictionary = new Dictionary<ElementId, Dictionary<int, BoundingBoxXYZ>>();

        public BoundingBoxXYZ Get(FamilySymbol familySymbol, int value, int bonusValue = 0)
        {
            // IsInvalid() is true while no document is stored, because the hash call on null
            // throws. The first call therefore always takes this branch and records the document.
            if (IsInvalid() || IsInvalid(familySymbol.Document))
            {
                document = familySymbol.Document;
                dictionary.Clear();
            }

            Family family = familySymbol.Family;
            if (!dictionary.ContainsKey(family.Id))
            {
                dictionary[family.Id] = new Dictionary<int, BoundingBoxXYZ>();
            }

            // Measures the requested value and the next stepValue-1 values. For example, value 4
            // with bonusValue 1 fills keys 5, 6 and 7, unless key 5 is already cached.
            Create(dictionary[family.Id], familySymbol, value + bonusValue, stepValue, Resources.StringTable.Text120());

            // Null when the named parameter was missing or not integer-typed, since Create then
            // stores nothing.
            return dictionary[family.Id].TryGetValue(value + bonusValue, out var boundingBox) ? boundingBox : null;
        }

        #region Private

        private const int stepValue = 3;
        private const string ParameterValueString = "D";

        bool IsInvalid()
        {
            try
            {
                document.GetHashCode();
                return false;
            }
            catch { }
            return true;
        }
        bool IsInvalid(Document document)
        {
            try
            {
                return document.GetHashCode() != this.document.GetHashCode();
            }
            catch { }
            return true;
        }

        /// <summary>
        /// Create
        /// </summary>
        internal void Create(Dictionary<int, BoundingBoxXYZ> dictionary, FamilySymbol familySymbol, int value, int stepValue = 3, string stringParameter = ParameterValueString)
        {
            if (dictionary.ContainsKey(value))
                return;

            var document = familySymbol.Document;
            using SubTransaction subTransaction = new SubTransaction(document);
            subTransaction.Start();

            // Appending the current UTC ticks keeps the copy's name distinct from existing type
            // names.
            var newFamilySymbol = familySymbol.Duplicate($"{Resources.StringTable.Text318()}{DateTime.UtcNow.Ticks}") as FamilySymbol;

            var parameters = newFamilySymbol.ParametersMap.OfType<Parameter>().ToList();

            // Clean parameters
            // String
            foreach (var parameter in parameters.Where(p => p.StorageType == StorageType.String).ToList())
            {
                // Parameters that refuse a value, such as read-only ones, throw and are skipped.
                try { parameter.Set(string.Empty); } catch { }
            }
            // Integer
            foreach (var parameter in parameters.Where(p => p.StorageType == StorageType.Integer).ToList())
            {
                try { parameter.Set((int)0); } catch { }
            }

            var boolParam = newFamilySymbol.LookupParameter(Resources.StringTable.Text112());
            if (boolParam != null && boolParam.StorageType == StorageType.Integer)
            {
                try { boolParam.Set(1); } catch { }
            }


            var stringParam = newFamilySymbol.LookupParameter(stringParameter);
            if (stringParam != null && stringParam.StorageType == StorageType.Integer)
            {
                for (int i = value; i < value + stepValue; i++)
                {
                    if (dictionary.ContainsKey(i))
                        continue;

                    stringParam.Set(i);
                    // Regenerate applies the new value to the geometry before the box is read;
                    // get_BoundingBox(null) returns the box not tied to any view.
                    document.Regenerate();
                    var boundingBox = newFamilySymbol.get_BoundingBox(null);
                    dictionary[i] = boundingBox;
                }
            }
            // The duplicate is removed before commit, so the document keeps no extra type and only
            // the cached boxes remain.
            document.Delete(newFamilySymbol.Id);
            subTransaction.Commit();
        }

        #endregion
    }
}
