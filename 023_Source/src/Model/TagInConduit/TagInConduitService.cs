/*
 * Switches independent tags to a named type of one default tag family, creating that type the
 * first time it is needed, and turns numbers into short tag labels.
 */
using Autodesk.Revit.DB;

using Resources;


namespace zalrator.WireInConduit.Revit.Services
{
    public class TagInConduitService
    {
        private readonly FamilyService familyService;
        private readonly IndependentTagService independentTagService;
        private readonly ArrowHeadService arrowHeadService;
        private string tagFamilyNameDefault = StringTable.Text92();

        public TagInConduitService()
        {
            this.familyService = new FamilyService();
            independentTagService = new IndependentTagService();
            arrowHeadService = new ArrowHeadService();
        }

        public void ChangeType(IndependentTag independentTag, string name)
        {
            string familyName = tagFamilyNameDefault;
            var document = independentTag.Document;

            // A missing type is made by duplicating a type of the family, writing the name into a
            // type parameter and setting its leader arrow, so later calls find it by name.
            var familySymbol = familyService.SelectFamilySymbol(document, familyName, name);
            if (familySymbol is null)
            {
                var family = familyService.SelectFamily(document, familyName);
                familySymbol = familyService.GetFamilySymbol(family);

                familySymbol = familySymbol.Duplicate(name) as FamilySymbol;

                var tagParameter = familySymbol.LookupParameter(StringTable.Text118());
                tagParameter?.Set(name);

                arrowHeadService.SetLeaderArrow(familySymbol, familyName);
            }

            independentTagService.ChangeType(independentTag, familySymbol);
        }

        public string GetTagName(int number)
        {
            char[] symbol = StringTable.Text352().ToCharArray();
            char[] multiple = StringTable.Text353().ToCharArray();

            string text = StringTable.Text9();

            if (number < 0) number = 0;
            // The number splits into a symbol position and a prefix index, e.g. with 10 symbols,
            // 23 gives multiple[2] followed by symbol[3]; index_0 must stay below the length of
            // multiple or the indexing throws.
            int index_0 = number / symbol.Length;
            int index_1 = number % symbol.Length;

            // Numbers below the symbol count get no prefix, so multiple[0] is never used.
            if (index_0 > 0)
                text += multiple[index_0];
            text += symbol[index_1];

            return text;
        }
    }
}
