using System.Collections.Generic;
using System.Text;

namespace Resources
{
    /// <summary>
    /// The data of the string table: the texts that 023 moved out of its code (Text0..Text374 decode them from
    /// <see cref="EncodedBytes"/>), and the named texts
    /// </summary>
    internal partial class StringTable
    {
        /// <summary>
        /// Texts by index, taken from the literals of the twins in 020, 021 and 025, else from what the caller needs
        /// </summary>
        private static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
        {
            [4] = ".",
            [9] = "",
            [49] = "zalrator", // the vendor of ViewFinderService's schema (020's twin)
            [28] = "(",
            [29] = ")",
            [30] = " ",
            // AppAW's ribbon ids and the automation ids of the Place-by-Workplane button (the literals of 020's twin)
            [38] = "CustomCtrl_%",
            [40] = "CustomCtrl_%CustomCtrl_%",
            [41] = "Modify_PanelBarScrollViewer",
            [42] = "Dialog_Essentials_GenhostCreate",
            [43] = "_RibbonItemControl",
            [44] = "Dialog_Essentials_GenhostCreate:Control_Essentials_PlaceByWorkplane_RibbonItemControl",
            [45] = "Dialog_Essentials_GenhostCreate:Control_Essentials_PlaceByWorkplane",
            // the wire schedule (WireScheduleBuilder) and others: the literals of the twins
            [48] = "https://tools.example",
            [62] = "Panel",
            [89] = "WireInConduit",
            [90] = "WireLength",
            [91] = "DataInConduit",
            [92] = "TagInConduit",
            [97] = "-",
            [98] = "None",
            [105] = "Wire",
            [108] = "F",
            [110] = "C",
            [111] = "R",
            [112] = "N",
            [113] = "T",
            [115] = " (",
            [117] = "Create/Duplicate FamilySymbol",
            [118] = "Circuit",
            [119] = "Size",
            [121] = "Family ",
            [122] = " Not Found!",
            [125] = "ViewWireLength",
            [126] = "Create ViewDrafting",
            [127] = "Delete All on View",
            [128] = "New ViewDrafting",
            [129] = "Length",
            [130] = "[JOIN]",
            [131] = "[MULTICORE]",
            [132] = "+",
            [133] = "Branch",
            [134] = "Feeder",
            [135] = "A",
            [136] = "B",
            [137] = "Create schedule",
            [138] = "Wire Type",
            [139] = "Wire Size",
            [140] = "Wire Color",
            [141] = "Type Comments",
            [142] = "Manufacturer",
            [143] = "Cost",
            [144] = "Run",
            [145] = "Comments",
            // sub-categories of SubCategoryColorizer (no twin holds them: 15 characters, as 023's table reads them)
            [146] = "WireInConduit P",
            [147] = "WireInConduit N",
            [148] = "WireInConduit G",
            [149] = "WireInConduit R",
            [150] = "WireInConduit S",
            [151] = "WireInConduit X",
            [205] = "Resources/zalrator.ico", // the window and App icon (020: Properties.Resources.zalrator)
            [290] = "Name",
            [291] = ",",
            [307] = "*", // WireComboBoxColorViewModel: the filter of the selected wires (its SelectedCode)
            [309] = ", ",
            [310] = "-#",
            [312] = "TransactionName",
            [320] = "Create Tag",
            [336] = "Select Green Elements",
            [337] = "Select Red Elements",
            // ConduitTagger's transactions and progress (the literals of its twin, 020's TagInConduitController)
            [345] = "Load Family",
            [346] = "Create Legend",
            [347] = "Create New Selected Elements Tag",
            [348] = "Delete All Tags",
            [349] = "Tags",
            [350] = "Add Tag Storage",
            [351] = "Move Legend",
        };

        /// <summary>
        /// Number of the texts and length of their encoded data, as Text0..Text374 read them (texts not listed stay unknown)
        /// </summary>
        private const int Count = 375;
        private const int Length = 7834;

        static StringTable()
        {
            CachedStrings = new string[Count];
            EncodedBytes = new byte[Length];
            foreach (var text in Texts)
                CachedStrings[text.Key] = text.Value;
        }

        public static string NumberFormat() => "0.###";

        public static string ElementArgumentName() => "element";

        public static string Ea() => "Update Color";

        // LineDetailFamilyController's dialog title (the literal of DeleteSharedParametersCommand's twin, Utilidades)
        public static string Text538() => "Revit";

        // the text of BoolItem, ShowItem and TextItem (no twin holds it): label and value
        public static string gW() => "{0}: {1}";

        // ConduitExecute.ExecuteAngle's log: the member and file it writes from (020's twin passes them as its caller)
        public static string Text728() => "ExecuteAngle";
        public static string Text729() => "ConduitExecute.cs";
    }
}
