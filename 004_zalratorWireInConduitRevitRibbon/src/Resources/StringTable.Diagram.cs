namespace Resources
{
    // Texts of the diagrams (CircuitParameterUpdater, DiagramBuilder, LineStyleCommand): the literals of the twins
    // 021 DiagramController and 020 DiagramDesign
    internal partial class StringTable
    {
        public static string TransactionDeleting() => "Delete Parameters";
        public static string TransactionUpdateDesignScheme() => "Circuit Parameters";
        public static string NoElectricalTagsShowDiagramMessage() => "Panel is not found!";
        public static string SelectElectricalEquipmentHeaderText() => "Select Panel";
        public static string ProgressBarFamilyTypeUpdate() => "Diagram";
        public static string TransactionGroupFamilyTypeUpdate() => "Diagram ";
        public static string TransactionUpdateFamilyType() => "Update Family Instance Type";
        public static string TransactionParameterChange() => "Special Cases from Electrical Circuit";
        public static string TitleTableElectricalTags() => "WireInConduit Diagram ";

        // colours and headings of the diagram parameters in the schedule
        public static string GetPowerFactorSymbol() => "DI_";
        public static string HeadingAssumed() => "DR_";
        public static string HeadingPreferred() => "DR_DI_";
        public static string HeadingExcluded() => "DPS_";
        public static string SymbolDegreeC() => "RI_";
        public static string SymbolMotorLoad() => "_";

        // the wire sizes of a parameter "name(hot)" and the parameters of a circuit copied to the symbols
        public static string HotWireHeading() => "hot";
        public static string HotWireSymbol() => "fase";
        public static string NeutralWireHeading() => "neutral";
        public static string NeutralWireSymbol() => "neutro";
        public static string GroundWireHeading() => "ground";
        public static string GroundWireSymbol() => "terra";
        public static string PhaseLabelHeading() => "Phase Label";
        public static string PanelNameHeading() => "Panel Name";
        public static string ElementNameHeading() => "Circuit Name";
        public static string MarkCircuitHeading() => "Circuit Number";
        public static string NameCircuitHeading() => "Load Name";
        public static string ApparentLoadHeading() => "Apparent Load";
        public static string PoleNumberHeading() => "# of Hot Conductors";
        public static string PoleNumberSymbol() => "Number of Poles";
        public static string ConductorNumberHeading() => "# of Neutral Conductors";
        public static string NumberLinesGroundingHeading() => "# of Ground Conductors";

        // DiagramBuilder
        public static string DiagramFamilyPrefix() => "WireInConduit Diagram ";
        public static string DiagramLinePatternName() => "WireInConduit Diagram Hidden";
        public static string DiagramGraphicsStyleName() => "WireInConduit Diagram Line";
        public static string CreateViewTransactionName() => "Create ";
        public static string UpdateViewTransactionName() => "Clear View";
        public static string DeleteTransactionName() => "Delete";
        public static string LoadFamilyTransactionName() => "DiagramLoadFamilys";
        public static string FamilyNotFoundPrefix() => "Family '";
        public static string FamilyNotFoundSuffix() => "' is not found!";

        // LineStyleCommand.ApplyLineStyles: the diagram's line pattern and line styles
        public static string Text711() => "WireInConduit Diagram Hidden";
        public static string Text712() => "WireInConduit Diagram Line";
        public static string Text713() => "WireInConduit Diagram Hidden";

        // WarningVersionUtils.WarningVersionEquals (CommandDiagramPanel): no twin holds them; a Revit build up to 22.1 is warned
        public static string StringAt882() => "22.1";
        public static string StringAt883() => "Update Revit to its last build to draw the diagrams.";

        // ExternalDiagramCreate's log: the file it writes from
        public static string StringAt903() => "ExternalDiagramCreate.cs";
    }
}
