/*
 * Maps parameter group and parameter data type identifiers onto Revit's BuiltInParameterGroup and
 * ParameterType enums. ForgeGroupTypeId holds one fixed ForgeGroupType per group, each converted
 * from an enum member when the class is first used. ForgeParameterType is a struct that wraps a
 * single ParameterType and converts implicitly in both directions, so the extension methods on
 * Definition and ParameterType only cast and then delegate to it. Its ToString looks the wrapped
 * value up in the Values dictionary, built from ForgeParameterTypeId, to report a name. Its
 * GetReferenceType picks a CLR type by comparing against a fixed list of ForgeParameterTypeId
 * values. System.Linq supplies the LastOrDefault used for the name lookup.
 */
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Identifies property group of parameters in model elements and types. Parameter in the same group in the Instance Parameters or Type Parameters dialog.
    /// </summary>
    /// <since>2021</since>
    public static class ForgeGroupTypeId
    {
        /// <summary>
        /// Each property here is a get-only static auto-property. Its initializer runs once, when
        /// the class is first touched, and converts the matching BuiltInParameterGroup member
        /// implicitly into a ForgeGroupType. After that, every read returns that same stored value.
        /// Adding a group means adding one more line of the same shape that names an existing
        /// BuiltInParameterGroup member.
        /// </summary>
        public static ForgeGroupType RouteAnalysis { get; } = BuiltInParameterGroup.PG_ROUTE_ANALYSIS;
        public static ForgeGroupType GeoLocation { get; } = BuiltInParameterGroup.PG_GEO_LOCATION;
        public static ForgeGroupType FabricationProductData { get; } = BuiltInParameterGroup.PG_FABRICATION_PRODUCT_DATA;
        public static ForgeGroupType SystemtypeRisedrop { get; } = BuiltInParameterGroup.PG_SYSTEMTYPE_RISEDROP;
        public static ForgeGroupType Lining { get; } = BuiltInParameterGroup.PG_LINING;
        public static ForgeGroupType Insulation { get; } = BuiltInParameterGroup.PG_INSULATION;
        public static ForgeGroupType RailingSystemSegmentVGrid { get; } = BuiltInParameterGroup.PG_RAILING_SYSTEM_SEGMENT_V_GRID;
        public static ForgeGroupType RailingSystemSegmentUGrid { get; } = BuiltInParameterGroup.PG_RAILING_SYSTEM_SEGMENT_U_GRID;
        public static ForgeGroupType RailingSystemSegmentPosts { get; } = BuiltInParameterGroup.PG_RAILING_SYSTEM_SEGMENT_POSTS;
        public static ForgeGroupType RailingSystemSegmentPatternRemainder { get; } = BuiltInParameterGroup.PG_RAILING_SYSTEM_SEGMENT_PATTERN_REMAINDER;
        public static ForgeGroupType RailingSystemSegmentPatternRepeat { get; } = BuiltInParameterGroup.PG_RAILING_SYSTEM_SEGMENT_PATTERN_REPEAT;
        public static ForgeGroupType RailingSystemFamilySegmentPattern { get; } = BuiltInParameterGroup.PG_RAILING_SYSTEM_FAMILY_SEGMENT_PATTERN;
        public static ForgeGroupType ConceptualEnergyDataBuildingServices { get; } = BuiltInParameterGroup.PG_CONCEPTUAL_ENERGY_DATA_BUILDING_SERVICES;
        public static ForgeGroupType OverallLegend { get; } = BuiltInParameterGroup.PG_OVERALL_LEGEND;
        public static ForgeGroupType Visibility { get; } = BuiltInParameterGroup.PG_VISIBILITY;
        public static ForgeGroupType Data { get; } = BuiltInParameterGroup.PG_DATA;
        public static ForgeGroupType ElectricalCircuiting { get; } = BuiltInParameterGroup.PG_ELECTRICAL_CIRCUITING;
        public static ForgeGroupType General { get; } = BuiltInParameterGroup.PG_GENERAL;
        public static ForgeGroupType Flexible { get; } = BuiltInParameterGroup.PG_FLEXIBLE;
        public static ForgeGroupType ConceptualEnergyData { get; } = BuiltInParameterGroup.PG_CONCEPTUAL_ENERGY_DATA;
        public static ForgeGroupType Length { get; } = BuiltInParameterGroup.PG_LENGTH;
        public static ForgeGroupType Area { get; } = BuiltInParameterGroup.PG_AREA;
        public static ForgeGroupType AdskModelProperties { get; } = BuiltInParameterGroup.PG_ADSK_MODEL_PROPERTIES;
        public static ForgeGroupType AnalysisResults { get; } = BuiltInParameterGroup.PG_ANALYSIS_RESULTS;
        public static ForgeGroupType LightPhotometrics { get; } = BuiltInParameterGroup.PG_LIGHT_PHOTOMETRICS;
        public static ForgeGroupType GreenBuilding { get; } = BuiltInParameterGroup.PG_GREEN_BUILDING;
        /// <summary>
        /// Where the enum member ends in a digit, the property name puts an n before it, so
        /// PG_PROFILE_2 becomes Profilen2 and PG_PROFILE_1 becomes Profilen1. The curtain mullion
        /// and curtain grid entries below follow the same pattern.
        /// </summary>
        public static ForgeGroupType Profilen2 { get; } = BuiltInParameterGroup.PG_PROFILE_2;
        public static ForgeGroupType Profilen1 { get; } = BuiltInParameterGroup.PG_PROFILE_1;
        public static ForgeGroupType Profile { get; } = BuiltInParameterGroup.PG_PROFILE;
        public static ForgeGroupType Title { get; } = BuiltInParameterGroup.PG_TITLE;
        public static ForgeGroupType FireProtection { get; } = BuiltInParameterGroup.PG_FIRE_PROTECTION;
        public static ForgeGroupType RotationAbout { get; } = BuiltInParameterGroup.PG_ROTATION_ABOUT;
        public static ForgeGroupType TranslationIn { get; } = BuiltInParameterGroup.PG_TRANSLATION_IN;
        public static ForgeGroupType Ifc { get; } = BuiltInParameterGroup.PG_IFC;
        public static ForgeGroupType EnergyAnalysis { get; } = BuiltInParameterGroup.PG_ENERGY_ANALYSIS;
        public static ForgeGroupType Phasing { get; } = BuiltInParameterGroup.PG_PHASING;
        public static ForgeGroupType IdentityData { get; } = BuiltInParameterGroup.PG_IDENTITY_DATA;
        public static ForgeGroupType Moments { get; } = BuiltInParameterGroup.PG_MOMENTS;
        public static ForgeGroupType Forces { get; } = BuiltInParameterGroup.PG_FORCES;
        public static ForgeGroupType StructuralSectionGeometry { get; } = BuiltInParameterGroup.PG_STRUCTURAL_SECTION_GEOMETRY;
        public static ForgeGroupType StructuralAnalysis { get; } = BuiltInParameterGroup.PG_STRUCTURAL_ANALYSIS;
        public static ForgeGroupType ReleasesMemberForces { get; } = BuiltInParameterGroup.PG_RELEASES_MEMBER_FORCES;
        public static ForgeGroupType AnalyticalAlignment { get; } = BuiltInParameterGroup.PG_ANALYTICAL_ALIGNMENT;
        public static ForgeGroupType AnalyticalProperties { get; } = BuiltInParameterGroup.PG_ANALYTICAL_PROPERTIES;
        public static ForgeGroupType AnalyticalModel { get; } = BuiltInParameterGroup.PG_ANALYTICAL_MODEL;
        public static ForgeGroupType EnergyAnalysisBldgConsMtlThermalProps { get; } = BuiltInParameterGroup.PG_ENERGY_ANALYSIS_BLDG_CONS_MTL_THERMAL_PROPS;
        public static ForgeGroupType EnergyAnalysisRoomSpaceData { get; } = BuiltInParameterGroup.PG_ENERGY_ANALYSIS_ROOM_SPACE_DATA;
        public static ForgeGroupType EnergyAnalysisBuildingData { get; } = BuiltInParameterGroup.PG_ENERGY_ANALYSIS_BUILDING_DATA;
        public static ForgeGroupType EnergyAnalysisAdvanced { get; } = BuiltInParameterGroup.PG_ENERGY_ANALYSIS_ADVANCED;
        public static ForgeGroupType EnergyAnalysisConceptualModel { get; } = BuiltInParameterGroup.PG_ENERGY_ANALYSIS_CONCEPTUAL_MODEL;
        public static ForgeGroupType EnergyAnalysisDetailedModel { get; } = BuiltInParameterGroup.PG_ENERGY_ANALYSIS_DETAILED_MODEL;
        public static ForgeGroupType EnergyAnalysisDetailedAndConceptualModels { get; } = BuiltInParameterGroup.PG_ENERGY_ANALYSIS_DETAILED_AND_CONCEPTUAL_MODELS;
        public static ForgeGroupType ViewCamera { get; } = BuiltInParameterGroup.PG_VIEW_CAMERA;
        public static ForgeGroupType ViewExtents { get; } = BuiltInParameterGroup.PG_VIEW_EXTENTS;
        public static ForgeGroupType Support { get; } = BuiltInParameterGroup.PG_SUPPORT;
        /// <summary>
        /// The property name and the enum member it reads differ in spelling here. The mapping
        /// comes from this assignment, not from matching names, so the enum member must be written
        /// as it stands.
        /// </summary>
        public static ForgeGroupType Termination { get; } = BuiltInParameterGroup.PG_TERMINTAION;
        public static ForgeGroupType ContinuousrailEndTopExtension { get; } = BuiltInParameterGroup.PG_CONTINUOUSRAIL_END_TOP_EXTENSION;
        public static ForgeGroupType ContinuousrailBeginBottomExtension { get; } = BuiltInParameterGroup.PG_CONTINUOUSRAIL_BEGIN_BOTTOM_EXTENSION;
        public static ForgeGroupType RailingSystemSecondaryFamilyHandrails { get; } = BuiltInParameterGroup.PG_RAILING_SYSTEM_SECONDARY_FAMILY_HANDRAILS;
        public static ForgeGroupType RailingSystemFamilyHandrails { get; } = BuiltInParameterGroup.PG_RAILING_SYSTEM_FAMILY_HANDRAILS;
        public static ForgeGroupType RailingSystemFamilyTopRail { get; } = BuiltInParameterGroup.PG_RAILING_SYSTEM_FAMILY_TOP_RAIL;
        public static ForgeGroupType StairsTreadsRisers { get; } = BuiltInParameterGroup.PG_STAIRS_TREADS_RISERS;
        public static ForgeGroupType SplitProfileDimensions { get; } = BuiltInParameterGroup.PG_SPLIT_PROFILE_DIMENSIONS;
        public static ForgeGroupType MechanicalLoads { get; } = BuiltInParameterGroup.PG_MECHANICAL_LOADS;
        public static ForgeGroupType MechanicalAirflow { get; } = BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW;
        public static ForgeGroupType Mechanical { get; } = BuiltInParameterGroup.PG_MECHANICAL;
        public static ForgeGroupType Geometry { get; } = BuiltInParameterGroup.PG_GEOMETRY;
        public static ForgeGroupType StairsWinders { get; } = BuiltInParameterGroup.PG_STAIRS_WINDERS;
        public static ForgeGroupType SlabShapeEdit { get; } = BuiltInParameterGroup.PG_SLAB_SHAPE_EDIT;
        public static ForgeGroupType RebarSystemLayers { get; } = BuiltInParameterGroup.PG_REBAR_SYSTEM_LAYERS;
        public static ForgeGroupType Structural { get; } = BuiltInParameterGroup.PG_STRUCTURAL;
        public static ForgeGroupType SecondaryEnd { get; } = BuiltInParameterGroup.PG_SECONDARY_END;
        public static ForgeGroupType PrimaryEnd { get; } = BuiltInParameterGroup.PG_PRIMARY_END;
        public static ForgeGroupType Fitting { get; } = BuiltInParameterGroup.PG_FITTING;
        public static ForgeGroupType Plumbing { get; } = BuiltInParameterGroup.PG_PLUMBING;
        public static ForgeGroupType SegmentsFittings { get; } = BuiltInParameterGroup.PG_SEGMENTS_FITTINGS;
        public static ForgeGroupType ElectricalLoads { get; } = BuiltInParameterGroup.PG_ELECTRICAL_LOADS;
        public static ForgeGroupType ElectricalLighting { get; } = BuiltInParameterGroup.PG_ELECTRICAL_LIGHTING;
        /// <summary>
        /// ElectricalEngineering reads PG_AELECTRICAL, while Electrical on the next line reads
        /// PG_ELECTRICAL, so the two properties carry distinct groups.
        /// </summary>
        public static ForgeGroupType ElectricalEngineering { get; } = BuiltInParameterGroup.PG_AELECTRICAL;
        public static ForgeGroupType Electrical { get; } = BuiltInParameterGroup.PG_ELECTRICAL;
        public static ForgeGroupType Nodes { get; } = BuiltInParameterGroup.PG_NODES;
        public static ForgeGroupType CurtainMullionn2 { get; } = BuiltInParameterGroup.PG_CURTAIN_MULLION_2;
        public static ForgeGroupType CurtainMullionHoriz { get; } = BuiltInParameterGroup.PG_CURTAIN_MULLION_HORIZ;
        public static ForgeGroupType CurtainMullionn1 { get; } = BuiltInParameterGroup.PG_CURTAIN_MULLION_1;
        public static ForgeGroupType CurtainMullionVert { get; } = BuiltInParameterGroup.PG_CURTAIN_MULLION_VERT;
        public static ForgeGroupType Display { get; } = BuiltInParameterGroup.PG_DISPLAY;
        public static ForgeGroupType PatternApplication { get; } = BuiltInParameterGroup.PG_PATTERN_APPLICATION;
        public static ForgeGroupType CurtainGridV { get; } = BuiltInParameterGroup.PG_CURTAIN_GRID_V;
        public static ForgeGroupType CurtainGridU { get; } = BuiltInParameterGroup.PG_CURTAIN_GRID_U;
        public static ForgeGroupType CurtainGridn2 { get; } = BuiltInParameterGroup.PG_CURTAIN_GRID_2;
        public static ForgeGroupType CurtainGridHoriz { get; } = BuiltInParameterGroup.PG_CURTAIN_GRID_HORIZ;
        public static ForgeGroupType CurtainGrid { get; } = BuiltInParameterGroup.PG_CURTAIN_GRID;
        public static ForgeGroupType CurtainGridn1 { get; } = BuiltInParameterGroup.PG_CURTAIN_GRID_1;
        public static ForgeGroupType CurtainGridVert { get; } = BuiltInParameterGroup.PG_CURTAIN_GRID_VERT;
        public static ForgeGroupType Pattern { get; } = BuiltInParameterGroup.PG_PATTERN;
        public static ForgeGroupType DivisionGeometry { get; } = BuiltInParameterGroup.PG_DIVISION_GEOMETRY;
        public static ForgeGroupType StairStringers { get; } = BuiltInParameterGroup.PG_STAIR_STRINGERS;
        public static ForgeGroupType StairRisers { get; } = BuiltInParameterGroup.PG_STAIR_RISERS;
        public static ForgeGroupType StairTreads { get; } = BuiltInParameterGroup.PG_STAIR_TREADS;
        public static ForgeGroupType Materials { get; } = BuiltInParameterGroup.PG_MATERIALS;
        public static ForgeGroupType Text { get; } = BuiltInParameterGroup.PG_TEXT;
        public static ForgeGroupType Underlay { get; } = BuiltInParameterGroup.PG_UNDERLAY;
        public static ForgeGroupType Graphics { get; } = BuiltInParameterGroup.PG_GRAPHICS;
        public static ForgeGroupType Reference { get; } = BuiltInParameterGroup.PG_REFERENCE;
        public static ForgeGroupType CouplerArray { get; } = BuiltInParameterGroup.PG_COUPLER_ARRAY;
        public static ForgeGroupType RebarArray { get; } = BuiltInParameterGroup.PG_REBAR_ARRAY;
        public static ForgeGroupType StairsSupports { get; } = BuiltInParameterGroup.PG_STAIRS_SUPPORTS;
        public static ForgeGroupType StairsOpenEndConnection { get; } = BuiltInParameterGroup.PG_STAIRS_OPEN_END_CONNECTION;
        public static ForgeGroupType Construction { get; } = BuiltInParameterGroup.PG_CONSTRUCTION;
        public static ForgeGroupType GeometryPositioning { get; } = BuiltInParameterGroup.PG_GEOMETRY_POSITIONING;
        public static ForgeGroupType Constraints { get; } = BuiltInParameterGroup.PG_CONSTRAINTS;
        public static ForgeGroupType StairsCalculatorRules { get; } = BuiltInParameterGroup.PG_STAIRS_CALCULATOR_RULES;
        public static ForgeGroupType TrussFamilyBottomChord { get; } = BuiltInParameterGroup.PG_TRUSS_FAMILY_BOTTOM_CHORD;
        public static ForgeGroupType TrussFamilyDiagWeb { get; } = BuiltInParameterGroup.PG_TRUSS_FAMILY_DIAG_WEB;
        public static ForgeGroupType TrussFamilyVertWeb { get; } = BuiltInParameterGroup.PG_TRUSS_FAMILY_VERT_WEB;
        public static ForgeGroupType TrussFamilyTopChord { get; } = BuiltInParameterGroup.PG_TRUSS_FAMILY_TOP_CHORD;
        /// <summary>
        /// The type ID for an invalid group type. For more about the invalid type Id, see <see href="https://www.revitapidocs.com/2021/acdce3b2-36f6-d401-cd14-78049ccc4ec1.htm">here</see>.
        /// </summary>
        public static ForgeGroupType Invalid { get; } = BuiltInParameterGroup.INVALID;
    }
    /// <summary>
    /// Get and Set extension methods for Definition with ForgeParameterTypeId 
    /// </summary>
    /// <since>2021</since>
    public static class ExtensionForgeParameterTypeId
    {
        /// <summary>
        /// Gets reference type of ForgeParameterTypeId.
        /// </summary>
        /// <since>2021</since>
        public static System.Type GetReferenceType(this ParameterType parameterType)
        {
            // The cast goes through ForgeParameterType's implicit conversion from ParameterType,
            // which wraps the enum value. The struct's GetReferenceType then does the work, so
            // both entry points give the same answer for the same ParameterType.
            return ((ForgeParameterType)parameterType).GetReferenceType();
        }
        /// <summary>
        /// This is not work very well, use <see cref="GetForgeParameterType"/>
        /// </summary>
        /// <since>2021</since>
        [System.Obsolete("This is not work very well, use GetForgeParameterType")]
        public static ForgeParameterType GetDataType(this Definition definition)
        {
            // Returns exactly what GetForgeParameterType returns for the same definition:
            // definition.ParameterType wrapped in a ForgeParameterType.
            return (ForgeParameterType)definition.ParameterType;
        }
        /// <summary>
        /// Gets ForgeParameterTypeId of definition.
        /// </summary>
        /// <since>2021</since>
        public static ForgeParameterType GetForgeParameterType(this Definition definition)
        {
            // Reads Definition.ParameterType and wraps it. Through the reverse implicit
            // conversion, the result can be passed back wherever a ParameterType is expected, and
            // its ToString and GetReferenceType apply to it.
            return (ForgeParameterType)definition.ParameterType;
        }
        /// <summary>
        /// All Values of ForgeParameterTypeId
        /// </summary>
        /// <since>2021</since>
        public static System.Collections.Generic.Dictionary<string, ForgeParameterType> Values { get; } = SharedUtils.GetPropertiesValues<ForgeParameterType>(typeof(ForgeParameterTypeId));
    }
    /// <summary>
    /// ForgeParameterType convert to/from <see cref="ParameterType"/>
    /// </summary>
    /// <since>2021</since>
    public struct ForgeParameterType
    {
        /// <summary>
        /// The single wrapped enum value. Because it is readonly and the only field, it is all that
        /// equality, hashing and naming look at. A default ForgeParameterType holds the
        /// ParameterType whose numeric value is zero.
        /// </summary>
        readonly ParameterType value;
        /// <summary>
        /// Private, so outside code gets instances only through the implicit conversion below or
        /// through default(ForgeParameterType).
        /// </summary>
        ForgeParameterType(ParameterType value)
        {
            this.value = value;
        }
        /// <summary>
        /// implicit ParameterType to ForgeParameterType.
        /// </summary>
        /// <since>2021</since>
        public static implicit operator ForgeParameterType(ParameterType value)
        {
            // Lets any ParameterType be used where a ForgeParameterType is expected, as in the
            // casts made by the extension methods and the mixed equality operators.
            return new ForgeParameterType(value);
        }
        /// <summary>
        /// implicit ForgeParameterType to ParameterType.
        /// </summary>
        /// <since>2021</since>
        public static implicit operator ParameterType(ForgeParameterType type)
        {
            // Unwraps the stored enum value, so converting a ParameterType to ForgeParameterType
            // and back yields the same ParameterType.
            return type.value;
        }
        /// <since>2021</since>
        public static bool operator ==(ParameterType lhs, ForgeParameterType rhs)
        {
            // The mixed-type operators first convert the ParameterType operand, so both sides
            // reach Equals as ForgeParameterType values and the type check in ValueType.Equals
            // passes.
            return rhs.Equals((ForgeParameterType)lhs);
        }
        /// <since>2021</since>
        public static bool operator !=(ParameterType lhs, ForgeParameterType rhs)
        {
            return !rhs.Equals((ForgeParameterType)lhs);
        }
        /// <since>2021</since>
        public static bool operator ==(ForgeParameterType lhs, ParameterType rhs)
        {
            // Mirrors the pair above with the operands swapped, so p == x and x == p give the same
            // result for a struct p and an enum x.
            return lhs.Equals((ForgeParameterType)rhs);
        }
        /// <since>2021</since>
        public static bool operator !=(ForgeParameterType lhs, ParameterType rhs)
        {
            return !lhs.Equals((ForgeParameterType)rhs);
        }
        /// <since>2021</since>
        public static bool operator ==(ForgeParameterType lhs, ForgeParameterType rhs)
        {
            // Both operators defer to Equals, which keeps == and != consistent with each other and
            // with Equals itself.
            return lhs.Equals(rhs);
        }
        /// <since>2021</since>
        public static bool operator !=(ForgeParameterType lhs, ForgeParameterType rhs)
        {
            return !lhs.Equals(rhs);
        }
        /// <since>2021</since>
        public override bool Equals(object obj)
        {
            // ValueType.Equals returns true only when obj is a boxed ForgeParameterType whose
            // field equals this one. A boxed ParameterType, null or any other type yields false,
            // which is why the operators above convert before comparing.
            return base.Equals(obj);
        }
        /// <since>2021</since>
        public override int GetHashCode()
        {
            // Defers to ValueType, which derives the hash from the struct's field, so two
            // instances that are equal under Equals also hash alike.
            return base.GetHashCode();
        }
        /// <since>2021</since>
        public override string ToString()
        {
            // ContainsValue converts this.value back into a ForgeParameterType and checks the
            // dictionary's values with the default comparer, which ends up in Equals above. The
            // check is linear in the number of entries.
            if (ExtensionForgeParameterTypeId.Values.ContainsValue(this.value))
            {
                var allTypeIds = ExtensionForgeParameterTypeId.Values;
                // The copy into a local lets the lambda below capture it, since a lambda inside a
                // struct member cannot capture this.
                var current = this;
                // Scans all keys again and returns the last key, in the dictionary's enumeration
                // order, whose value equals this one, so if two names share one value the later
                // one wins. For example, with keys A then B both mapping to the same value, the
                // result is B. The ContainsValue check above ensures a match exists, so this does
                // not fall back to null.
                return allTypeIds.Keys.LastOrDefault((k) => allTypeIds[k].Equals(current));
            }
            // For values not found in Values, ValueType's ToString gives the type's full name,
            // Autodesk.Revit.DB.ForgeParameterType, not an enum member name.
            return base.ToString();
        }
        /// <since>2021</since>
        public System.Type GetReferenceType()
        {
            // Checks run top to bottom and the first match wins. Each goes through Equals(object),
            // so a constant matches only if it is itself a ForgeParameterType holding the same
            // enum value. The three reference kinds map to the element classes they point at.
            if (this.Equals(ForgeParameterTypeId.Reference.Material))
                return typeof(Material);
            if (this.Equals(ForgeParameterTypeId.Reference.LoadClassification))
                return typeof(Autodesk.Revit.DB.Electrical.ElectricalLoadClassification);
            if (this.Equals(ForgeParameterTypeId.Reference.Image))
                return typeof(ImageType);

            // Plain values map as follows: yes/no to bool, the two integer kinds to int, and the
            // three text kinds to string. For NumberOfPoles, the first five checks fail and the
            // sixth returns typeof(int).
            if (this.Equals(ForgeParameterTypeId.Boolean.YesNo))
                return typeof(bool);
            if (this.Equals(ForgeParameterTypeId.Int.Integer))
                return typeof(int);
            if (this.Equals(ForgeParameterTypeId.Int.NumberOfPoles))
                return typeof(int);
            if (this.Equals(ForgeParameterTypeId.String.MultilineText))
                return typeof(string);
            if (this.Equals(ForgeParameterTypeId.String.Text))
                return typeof(string);
            if (this.Equals(ForgeParameterTypeId.String.Url))
                return typeof(string);
            // Everything not matched above falls through to double, including any value not listed
            // here.
            return typeof(double);
        }
    }
}
