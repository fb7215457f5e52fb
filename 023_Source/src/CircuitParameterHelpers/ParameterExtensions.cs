using Autodesk.Revit.DB;
using System;
using zalrator.WireInConduit;
using Resources;

namespace CircuitParameterHelpers
{
    internal static class ParameterExtensions
    {
        public static bool CopyValueFrom(this Parameter aa, Parameter ab)
        {
            try
            {
                switch (aa.StorageType)
                {
                    case StorageType.Integer:
                        if (ab.StorageType.Equals(StorageType.Integer))
                        {
                            return aa.Set(ab.AsInteger());
                        }
                        if (ab.StorageType.Equals(StorageType.Double))
                        {
                            return aa.Set((int)ab.AsDouble());
                        }
                        break;
                    case StorageType.Double:
                        if (ab.StorageType.Equals(StorageType.Integer))
                        {
                            return aa.Set((double)ab.AsInteger());
                        }
                        if (ab.StorageType.Equals(StorageType.Double))
                        {
                            return aa.Set(ab.AsDouble());
                        }
                        break;
                    case StorageType.ElementId:
                        if (ab.StorageType.Equals(StorageType.ElementId))
                        {
                            return aa.Set(ab.AsElementId());
                        }
                        break;
                    case StorageType.String:
                        if (ab.StorageType.Equals(StorageType.String))
                        {
                            return aa.Set(ab.AsString());
                        }
                        return aa.Set(ab.AsValueString());
                    default:
                        break;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        public static object GetValue(this Parameter aa)
        {
            switch (aa.StorageType)
            {
                case StorageType.Integer:
                    return aa.AsInteger();
                case StorageType.Double:
                    return aa.AsDouble();
                case StorageType.ElementId:
                    return aa.AsElementId();
                case StorageType.String:
                    return aa.AsString();
                default:
                    break;
            }
            return null;
        }

        public static bool SetValue(this Parameter aa, object ab)
        {
            if (ab == null) return false;
            var value = ab.GetType();
            if (value.Equals(typeof(int))) return aa.Set((int)ab);
            if (value.Equals(typeof(double))) return aa.Set((double)ab);
            if (value.Equals(typeof(string))) return aa.Set((string)ab);
            if (value.Equals(typeof(ElementId))) return aa.Set((ElementId)ab);
            return false;
        }

        public static bool ClearValue(this Parameter aa)
        {
            switch (aa.StorageType)
            {
                case StorageType.Integer:
                    return aa.Set(0);
                case StorageType.Double:
                    return aa.Set(0d);
                case StorageType.ElementId:
                    return aa.Set(ElementId.InvalidElementId);
                case StorageType.String:
                    return aa.Set(StringTable.Text9());
                default:
                    break;
            }
            return false;
        }

        public static System.Collections.Generic.Dictionary<string, Parameter> GetParameterMap(this Element aa)
        {
            var ab = new System.Collections.Generic.Dictionary<string, Parameter>();
            var ac = new System.Collections.Generic.List<Parameter>();
            foreach (Parameter ae in aa.ParametersMap)
            {
                ac.Add(ae);
            }
            foreach (Parameter ah in ac)
            {
                var ai = ah.Definition;
                var datelabel = ai as InternalDefinition;
                if (datelabel != null)
                {
                    var rvtparameter = datelabel.BuiltInParameter;
                    if (rvtparameter.Equals(BuiltInParameter.INVALID))
                    {
                        var labelName = ai.Name;
                        if (!ab.ContainsKey(labelName))
                        {
                            ab.Add(labelName, ah);
                        }
                    }
                    else
                    {
                        var labelName = LabelUtils.GetLabelFor(rvtparameter, ApiLanguage.LanguageEnglish());
                        if (!ab.ContainsKey(labelName))
                        {
                            ab.Add(labelName, ah);
                        }
                        labelName = LabelUtils.GetLabelFor(rvtparameter, ApiLanguage.LanguageBrazilian());
                        if (!ab.ContainsKey(labelName))
                        {
                            ab.Add(labelName, ah);
                        }
                    }
                }
            }
            return ab;
        }

        public static bool CopyParameterValue(this Element aa, string ab, Parameter ac)
        {
            var ad = aa.LookupParameter(ab);
            if (ad != null)
            {
                switch (ad.StorageType)
                {
                    case StorageType.Integer:
                        if (ac.StorageType.Equals(StorageType.Integer))
                        {
                            return ad.Set(ac.AsInteger());
                        }
                        if (ac.StorageType.Equals(StorageType.Double))
                        {
                            return ad.Set((int)ac.AsDouble());
                        }
                        break;
                    case StorageType.Double:
                        if (ac.StorageType.Equals(StorageType.Integer))
                        {
                            return ad.Set((double)ac.AsInteger());
                        }
                        if (ac.StorageType.Equals(StorageType.Double))
                        {
                            return ad.Set(ac.AsDouble());
                        }
                        break;
                    case StorageType.ElementId:
                        if (ac.StorageType.Equals(StorageType.ElementId))
                        {
                            return ad.Set(ac.AsElementId());
                        }
                        break;
                    case StorageType.String:
                        if (ac.StorageType.Equals(StorageType.String))
                        {
                            return ad.Set(ac.AsString());
                        }
                        return ad.Set(ac.AsValueString());
                    default:
                        break;
                }
            }
            return false;
        }

        public static bool SetParameterValue(this Element aa, string ab, ElementId ac)
        {
            var parameter = aa.LookupParameter(ab);
            return parameter != null && parameter.Set(ac);
        }

        public static bool SetParameterValue(this Element aa, string ab, double ac)
        {
            var parameter = aa.LookupParameter(ab);
            return parameter != null && parameter.Set(ac);
        }

        public static bool SetParameterValue(this Element aa, string ab, int ac)
        {
            var parameter = aa.LookupParameter(ab);
            return parameter != null && parameter.Set(ac);
        }

        public static bool SetParameterValue(this Element aa, string ab, string ac)
        {
            var parameter = aa.LookupParameter(ab);
            return parameter != null && parameter.Set(ac);
        }

        public static bool SetParameterValue(this Element aa, string ab, object ac)
        {
            var parameter = aa.LookupParameter(ab);
            if (parameter != null)
            {
                var value = ac.GetType();
                if (value.Equals(typeof(int)))
                {
                    return parameter.Set((int)ac);
                }
                if (value.Equals(typeof(double)))
                {
                    return parameter.Set((double)ac);
                }
                if (value.Equals(typeof(string)))
                {
                    return parameter.Set((string)ac);
                }
                if (value.Equals(typeof(ElementId)))
                {
                    return parameter.Set((ElementId)ac);
                }
            }
            return false;
        }

        public static bool SetBuiltInParameterValue(this Element aa, BuiltInParameter ab, ElementId ac)
        {
            var parameter = aa.get_Parameter(ab);
            return parameter != null && parameter.Set(ac);
        }

        public static bool SetBuiltInParameterValue(this Element aa, BuiltInParameter ab, double ac)
        {
            var parameter = aa.get_Parameter(ab);
            return parameter != null && parameter.Set(ac);
        }

        public static bool SetBuiltInParameterValue(this Element aa, BuiltInParameter ab, int ac)
        {
            var parameter = aa.get_Parameter(ab);
            return parameter != null && parameter.Set(ac);
        }

        public static bool SetBuiltInParameterValue(this Element aa, BuiltInParameter ab, string ac)
        {
            var parameter = aa.get_Parameter(ab);
            return parameter != null && parameter.Set(ac);
        }
    }
}
