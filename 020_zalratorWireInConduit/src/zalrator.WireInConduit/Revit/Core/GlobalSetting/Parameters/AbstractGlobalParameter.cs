/*
 * Binds one named project global parameter to a typed C# value. Each subclass supplies a Setting
 * with the parameter's name, Revit data type, Electrical group and default. The base class looks
 * the parameter up through GlobalParameterService by that setting, reads and writes it through
 * GlobalParameterFactory, and creates it on request. When the parameter is missing, reads return
 * the setting's default and writes do nothing, so Create has to run first for any value to be
 * stored.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    public abstract class AbstractGlobalParameter<T> : IGlobalParameter
    {
        /// <summary>
        /// Subclasses build a new setting on each access, so changes to the returned object do not
        /// last.
        /// </summary>
        public abstract GlobalParameterSetting Setting { get; }

        private readonly GlobalParameterService globalParameterService;
        public AbstractGlobalParameter()
        {
            globalParameterService = new GlobalParameterService();
        }

        /// <summary>
        /// Falls back to Setting.Value when the lookup finds nothing. That value is unboxed to T,
        /// so it must be boxed as exactly T, for example 1.0 rather than 1 for a double parameter,
        /// or the cast throws.
        /// </summary>
        public T Get(Document document)
        {
            GlobalParameter globalParameter = globalParameterService.Select(document, Setting);

            if (globalParameter != null)
            {
                return new GlobalParameterFactory<T>(globalParameter).GetValue();
            }

            return (T)Setting.Value;
        }

        /// <summary>
        /// Reads the value as a double whatever T is; the fallback cast follows the same exact-type
        /// rule.
        /// </summary>
        public double GetDouble(Document document)
        {
            GlobalParameter globalParameter = globalParameterService.Select(document, Setting);

            if (globalParameter != null)
            {
                return new GlobalParameterFactory<double>(globalParameter).GetValue();
            }

            return (double)Setting.Value;
        }

        /// <summary>
        /// Does nothing when the parameter does not exist; writing changes the document, so an open
        /// transaction is required.
        /// </summary>
        public void Set(Document document, T value)
        {
            GlobalParameter globalParameter = globalParameterService.Select(document, Setting);

            if (globalParameter != null)
            {
                new GlobalParameterFactory<T>(globalParameter).SetValue(value);
            }
        }

        /// <summary>
        /// Returns whatever the service returns for this setting; GlobalSettingConfig calls it for
        /// each parameter inside a transaction.
        /// </summary>
        public GlobalParameter Create(Document document)
        {
            return globalParameterService.Create(document, Setting);
        }

        /// <summary>
        /// Context for the parameterless members below; it must be set before Value, Get, Set or
        /// Create is used, because they pass it straight through.
        /// </summary>
        public Document Document { get; set; }
        /// <summary>
        /// Every read and write goes to the document; nothing is cached here.
        /// </summary>
        public T Value { get => Get(); set => Set(value); }
        public T Get() => Get(Document);
        public void Set(T value) => Set(Document, value);
        public GlobalParameter Create() => Create(Document);
    }

    /// <summary>
    /// Yes/No parameter defaulting to false, created together with WireColorFeeder by
    /// GlobalSettingConfig.WireColorParameters.
    /// </summary>
    public class WireColorBranch : AbstractGlobalParameter<bool>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireLength - Color Branch",
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Group = ForgeGroupTypeId.Electrical,

            Value = false,
        };
    }

    public class WireColorFeeder : AbstractGlobalParameter<bool>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireLength - Color Feeder",
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Group = ForgeGroupTypeId.Electrical,

            Value = false,
        };
    }

    /// <summary>
    /// Plain number with a default of 1.0; GlobalSettingConfig.WireLength.Multiply keeps it between
    /// 0.5 and 1.5.
    /// </summary>
    public class WireLengthMultiply : AbstractGlobalParameter<double>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireLength - Multiply",
            Type = ForgeParameterTypeId.Number,
            Group = ForgeGroupTypeId.Electrical,

            Value = 1.0,
        };
    }

    /// <summary>
    /// Marked Obsolete and absent from both creation lists in GlobalSettingConfig, so it is never
    /// created there.
    /// </summary>
    [System.Obsolete("Removed on last version")]
    public class WireLengthDefault : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireLength - Default",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,

            Value = "#2.5"
        };
    }

    /// <summary>
    /// Text parameter with a default color name, read through GlobalSettingConfig.WireColor.Fa; the
    /// Fb, Fc, N, T and R classes below have the same shape, each with its own name and default.
    /// </summary>
    public class WireLengthColorFa : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireLength - Color Fa",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,

            Value = "Preto"
        };
    }

    public class WireLengthColorFb : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireLength - Color Fb",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,

            Value = "Vermelho"
        };
    }

    public class WireLengthColorFc : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireLength - Color Fc",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,

            Value = "Branco"
        };
    }

    public class WireLengthColorN : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireLength - Color N",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,

            Value = "Azul Claro"
        };
    }

    public class WireLengthColorT : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireLength - Color T",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,

            Value = "Verde"
        };
    }

    public class WireLengthColorR : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireLength - Color R",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,

            Value = "Amarelo"
        };
    }

    /// <summary>
    /// Length type, so the stored value is in Revit internal units; to match, the default is 300
    /// passed through UtilDouble.MmToFoot, and GlobalSettingConfig.WireTag.Length reads
    /// non-positive values as 0.
    /// </summary>
    public class WireTagLength : AbstractGlobalParameter<double>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireTag - Length",
            Type = ForgeParameterTypeId.Length,
            Group = ForgeGroupTypeId.Electrical,

            Value = UtilDouble.MmToFoot(300.0)
        };
    }

    public class WireTagReturnJoin : AbstractGlobalParameter<bool>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireTag - Return Join",
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Group = ForgeGroupTypeId.Electrical,

            Value = false
        };
    }

    public class WireTagReturnCircuit : AbstractGlobalParameter<bool>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireTag - Return Circuit",
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Group = ForgeGroupTypeId.Electrical,

            Value = true
        };
    }

    public class WireTagSuffix : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireTag - Suffix",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,

            Value = ""
        };
    }

    /// <summary>
    /// GlobalSettingConfig.WireTag removes spaces when it reads the prefix, suffix and default
    /// strings.
    /// </summary>
    public class WireTagPrefix : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireTag - Prefix",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,

            Value = "#"
        };
    }

    public class WireTagDefault : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireTag - Default",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,

            Value = "2.5"
        };
    }

    /// <summary>
    /// Defaults to true and is read through GlobalSettingConfig.WireTag.IsRotation.
    /// </summary>
    public class WireTagRotation : AbstractGlobalParameter<bool>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting
        {
            Name = "WireTag - Rotation",
            Type = ForgeParameterTypeId.Boolean.YesNo,
            Group = ForgeGroupTypeId.Electrical,

            Value = true
        };
    }
}
