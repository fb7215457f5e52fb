/*
 * Manages types of the "TagInConduit" tag family and builds short letter codes used as type names.
 * ChangeType finds the type with the given name, or creates it by duplicating the family's default
 * type, sets its Circuit parameter and leader arrow, and then assigns it to the tag. Creating a
 * type changes the document, so the call needs an open transaction.
 */
using Autodesk.Revit.DB;

namespace zalrator.WireInConduit.Revit.Services
{
    public class TagInConduitService
    {
        readonly FamilyService familyService;
        private string TagInConduit = "TagInConduit";
        readonly IndependentTagService independentTagService;
        readonly ArrowHeadService arrowHeadService;
        public TagInConduitService()
        {
            this.familyService = new FamilyService();
            this.independentTagService = new IndependentTagService();
            this.arrowHeadService = new ArrowHeadService();
        }

        public void ChangeType(IndependentTag independentTag, string name)
        {
            var familyName = this.TagInConduit;
            var document = independentTag.Document;
            // Looks up an existing type by family name and type name; null means no such type
            // exists yet.
            var familySymbol = this.familyService.SelectFamilySymbol(document, familyName, name);

            if (familySymbol == null)
            {
                // Create family type
                var family = this.familyService.SelectFamily(document, familyName);
                var familySymbolDefault = this.familyService.GetFamilySymbol(family);
                var newName = name;
                // The duplicate takes the requested name, so a later call with the same name finds
                // this type instead of creating another.
                familySymbol = familySymbolDefault.Duplicate(newName) as FamilySymbol;

                var parameterCircuit = familySymbol.LookupParameter("Circuit");
                // The null-conditional skips the write when the family has no Circuit parameter.
                parameterCircuit?.Set(name);

                this.arrowHeadService.SetLeaderArrow(familySymbol, familyName);
            }

            this.independentTagService.ChangeType(independentTag, familySymbol);
        }

        /// <summary>
        /// Maps a number to a code with base 26: the remainder picks a letter and the quotient
        /// picks an optional prefix from letterExpansion. Examples: 0 → "A", 25 → "Z", 26 → "1A",
        /// 27 → "1B", 260 → "AA". The mapping covers 0 to 935, and negative numbers are treated as
        /// 0.
        /// </summary>
        public string GetTagName(int number)
        {
            char[] letterAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
            char[] letterExpansion = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
            var value = "";
            if (number < 0) number = 0;
            var i2 = number / letterAlphabet.Length;
            var i = number % letterAlphabet.Length;
            if (i2 > 0)
                value += letterExpansion[i2];
            value += letterAlphabet[i];
            return value;
        }
    }
}
