using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using Xunit;

namespace zalrator.Tests.ExtensibleParameter
{
    public class ParameterFactoryTests
    {
        [Fact]
        public void ActionFormatParameterShowsAndParsesTheDoubleWithUnits()
        {
            double feet = 0.01;
            var parameter = new ActionFormatParameterFactory("Diameter", v => feet = v, () => feet);
            parameter.ForgeFormatOptions = new ForgeFormatOptions { Data = ForgeDataTypeId.WireDiameter }.SetForgeUnitType(0).SetForgeSymbolType(1).SetAccuracy(0.01);
            Assert.Equal("3.05 mm", parameter.Value);

            parameter.Value = "2 in";
            Assert.Equal(2.0 / 12, feet, 9);
            parameter.Value = "6";
            Assert.Equal(6 / 304.8, feet, 9);
            parameter.Value = "wide";
            Assert.Equal(6 / 304.8, feet, 9);
        }

        [Fact]
        public void ActionParameterHasValueOnlyWhenTheValueIsNotDefault()
        {
            int stored = 0;
            var parameter = new ActionParameterFactory<int>("Poles", v => stored = v, () => stored);
            Assert.False(parameter.HasValue());
            ((IParameterFactory)parameter).Value = "3";
            Assert.Equal(3, stored);
            Assert.True(parameter.HasValue());
            Assert.False(parameter.IsValueClear());
            parameter.ClearValue();
            Assert.Equal(0, stored);
        }

        [Fact]
        public void FormatOptionsPickTheNthValidUnitAndKeepOnlyAValidSymbol()
        {
            ForgeFormatOptions options = ForgeDataTypeId.WireDiameter;
            Assert.Equal((ForgeUnitType)UnitTypeId.Millimeters, options.Unit);
            options.SetForgeSymbolType(1);
            Assert.Equal((ForgeSymbolType)SymbolTypeId.Mm, options.Symbol);

            options.SetForgeUnitType(4 + 5);
            Assert.Equal((ForgeUnitType)UnitTypeId.Inches, options.Unit);
            Assert.Equal(ForgeSymbolTypeId.None, options.Symbol);

            var clone = options.Clone().SetAccuracy(1.0 + 1e-12);
            Assert.True(clone.IsAlmostEqualTo(options));
            Assert.False(clone.SetForgeUnitType(0).IsAlmostEqualTo(options));
            Assert.False(ForgeFormatOptions.General.IsAlmostEqualTo(ForgeFormatOptions.Fixed));
        }
    }
}
