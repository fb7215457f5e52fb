/*
 * Defines six text global parameters in the Electrical group, one per conductor label: Fa, Fb, Fc,
 * N, T and R. Each default is a Portuguese color name. GlobalSettingConfig creates all six in its
 * WireLength transaction and returns them through WireColor without trimming.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using System;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters
{
    /// <summary>
    /// Default "Preto". This is the value Get returns while the parameter is absent from the
    /// document.
    /// </summary>
    public class WireLengthColorFa : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting()
        {
            Name = "WireLength - Color Fa",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,
            Value = "Preto",
        };
    }

    /// <summary>
    /// Default "Vermelho". The parameter name differs from the Fa one only by its label letter.
    /// </summary>
    public class WireLengthColorFb : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting()
        {
            Name = "WireLength - Color Fb",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,
            Value = "Vermelho",
        };
    }

    /// <summary>
    /// Default "Branco".
    /// </summary>
    public class WireLengthColorFc : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting()
        {
            Name = "WireLength - Color Fc",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,
            Value = "Branco",
        };
    }

    /// <summary>
    /// Default "Azul Claro". This default contains a space, which the WireColor readers keep.
    /// </summary>
    public class WireLengthColorN : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting()
        {
            Name = "WireLength - Color N",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,
            Value = "Azul Claro",
        };
    }

    /// <summary>
    /// Default "Verde".
    /// </summary>
    public class WireLengthColorT : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting()
        {
            Name = "WireLength - Color T",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,
            Value = "Verde",
        };
    }

    /// <summary>
    /// Default "Amarelo".
    /// </summary>
    public class WireLengthColorR : AbstractGlobalParameter<string>
    {
        public override GlobalParameterSetting Setting => new GlobalParameterSetting()
        {
            Name = "WireLength - Color R",
            Type = ForgeParameterTypeId.String.Text,
            Group = ForgeGroupTypeId.Electrical,
            Value = "Amarelo",
        };
    }
}
