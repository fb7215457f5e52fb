// Part of the stand-in for Autodesk Revit: the part type of an MEP family (its FAMILY_CONTENT_PART_TYPE parameter holds the value).
namespace Autodesk.Revit.DB
{
    public enum PartType { Undefined, Normal, DuctMounted, JunctionBox, AttachesTo, BreaksInto, Elbow, Tee, Transition, Cross, Cap, TapPerpendicular, TapAdjustable, Offset, Union, PanelBoard, Transformer, SwitchBoard, OtherPanel, EquipmentSwitch, Switch, DistributionBoard, PanelboardLoadCenter, PanelMDP, SwitchboardSwitchgear }
}
