using System;
using System.IO;
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Parameters;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.Tests.Support;
using Xunit;

namespace zalrator.Tests.ExtensibleParameter
{
    public class ServiceTests
    {
        const string Model = @"{ ""elements"": [ { ""id"": 10, ""class"": ""Element"", ""category"": ""OST_Conduit"", ""name"": ""C1"" },
            { ""id"": 11, ""class"": ""Element"", ""category"": ""OST_Wire"", ""name"": ""W1"" },
            { ""id"": 12, ""class"": ""ElementType"", ""category"": ""OST_Conduit"", ""name"": ""T1"" } ] }";

        static void InTransaction(Document document, Action action)
        {
            using (var t = new Transaction(document, "parameters")) { t.Start(); action(); t.Commit(); }
        }

        static Element E(Document document, long id) => document.GetElement(new ElementId(id));

        static SharedParameterSetting Setting(bool instance, params BuiltInCategory[] categories) => new SharedParameterSetting
        {
            Name = "FCA", Type = SpecTypeId.Number, Group = GroupTypeId.ElectricalLoads, Categories = categories, Instance = instance,
        };

        [Fact]
        public void SharedParameterFromASettingIsBoundFoundByGuidKeptInTheSavedModelAndDeleted()
        {
            using (var run = new HostRun())
            {
                var document = run.Host.OpenModel(run.Model(Model));
                document.Application.SharedParametersFilename = "own.txt";
                var service = new SharedParameterService();
                var setting = Setting(true, BuiltInCategory.OST_Conduit);
                bool created = false;
                InTransaction(document, () => created = service.Create(document, setting));

                Assert.True(created);
                Assert.Equal("own.txt", document.Application.SharedParametersFilename);
                Assert.Equal("FCA", service.Select(document, setting.Guid).Name);
                Assert.Same(service.Select(document, setting), service.Select(document, "fca"));
                Assert.NotNull(E(document, 10).get_Parameter(setting.Guid));
                Assert.Null(E(document, 11).get_Parameter(setting.Guid));
                Assert.Null(E(document, 12).get_Parameter(setting.Guid));
                Assert.Equal(GroupTypeId.ElectricalLoads, service.Select(document, setting).GetDefinition().GetGroupTypeId());

                var file = Path.Combine(Path.GetTempPath(), $"shared-{Guid.NewGuid():N}.json");
                document.SaveAs(file);
                var reopened = run.Host.OpenModel(file);
                var definition = service.Select(reopened, setting.Guid).GetDefinition();
                Assert.NotNull(E(reopened, 10).get_Parameter(definition));

                InTransaction(reopened, () => service.Delete(reopened, setting));
                Assert.Null(service.Select(reopened, setting));
                Assert.Null(E(reopened, 10).get_Parameter(setting.Guid));
            }
        }

        [Fact]
        public void TypeBindingGoesOnTypesAndCreateOrUpdateRebindsOnlyChangedCategories()
        {
            using (var run = new HostRun())
            {
                var document = run.Host.OpenModel(run.Model(Model));
                var service = new SharedParameterService();
                var setting = Setting(false, BuiltInCategory.OST_Conduit);
                bool changed = true;
                InTransaction(document, () => service.CreateOrUpdate(document, setting));
                Assert.NotNull(E(document, 12).get_Parameter(setting.Guid));
                Assert.Null(E(document, 10).get_Parameter(setting.Guid));

                InTransaction(document, () => changed = service.CreateOrUpdate(document, setting));
                Assert.False(changed);

                setting.Categories = new[] { BuiltInCategory.OST_Conduit, BuiltInCategory.OST_Wire };
                InTransaction(document, () => changed = service.CreateOrUpdate(document, setting));
                Assert.True(changed);
                var binding = (ElementBinding)document.ParameterBindings.get_Item(service.Select(document, setting).GetDefinition());
                Assert.Equal(2, binding.Categories.Size);
                Assert.IsType<TypeBinding>(binding);
            }
        }

        [Fact]
        public void GlobalParameterIsCreatedOnceWithGroupAndValueAndDeleted()
        {
            using (var run = new HostRun())
            {
                var document = run.Host.OpenModel(run.Model(Model));
                var service = new GlobalParameterService();
                var setting = new GlobalParameterSetting { Name = "WireLength - Multiply", Type = ForgeParameterTypeId.Number, Group = ForgeGroupTypeId.Electrical, Value = 1.5 };
                GlobalParameter first = null, second = null;
                InTransaction(document, () => { first = service.Create(document, setting); second = service.Create(document, setting); });

                Assert.Same(first, second);
                Assert.Single(service.Select(document));
                Assert.Equal(1.5, new GlobalParameterFactory<double>(service.Select(document, "wirelength - multiply")).GetValue());
                Assert.Equal(GroupTypeId.Electrical, first.GetDefinition().GetGroupTypeId());

                InTransaction(document, () => service.Delete(document, setting));
                Assert.Null(service.Select(document, setting));
            }
        }

        [Fact]
        public void GlobalParameterValuesConvertToTheKindTheParameterHolds()
        {
            using (var run = new HostRun())
            {
                var document = run.Host.OpenModel(run.Model(Model));
                GlobalParameter length = null, yesNo = null;
                InTransaction(document, () =>
                {
                    length = GlobalParameter.Create(document, "Length", SpecTypeId.Length);
                    yesNo = GlobalParameter.Create(document, "Show", SpecTypeId.Boolean.YesNo);
                    length.SetValue<string>("1500");
                    yesNo.SetValue(true);
                    yesNo.SetValue<object>(null);
                });
                Assert.Equal(1500 / 304.8, new GlobalParameterFactory<double>(length).GetValue(), 9);
                Assert.Equal("1500", length.AsValueString());
                Assert.Equal("1500", new GlobalParameterFactory<string>(length).GetValue());
                Assert.True(new GlobalParameterFactory<bool>(yesNo).GetValue());
                InTransaction(document, () => Assert.ThrowsAny<Exception>(() => length.SetValue<string>("long")));
            }
        }

        [Fact]
        public void ParameterFactoryReadsAndWritesTypedValuesAndKeepsTheValueWithoutAParameter()
        {
            using (var run = new HostRun())
            {
                var document = run.Host.OpenModel(run.Model(Model));
                var setting = Setting(true, BuiltInCategory.OST_Conduit);
                setting.Name = "Wire FCA";
                setting.Type = SpecTypeId.Boolean.YesNo;
                InTransaction(document, () => new SharedParameterService().Create(document, setting));

                var parameter = new ParameterFactory<bool>(E(document, 10), "FCA");
                Assert.Equal("Wire FCA", parameter.Name);
                Assert.True(parameter.IsValueClear());
                InTransaction(document, () => parameter.Value = true);
                Assert.True(new ParameterFactory<bool>(E(document, 10), setting.Guid).GetValue());
                Assert.True(parameter.HasValue());

                var missing = new ParameterFactory<double>(E(document, 11), setting.Guid);
                missing.Value = 2.5;
                Assert.Null(missing.IsValueClear());
                Assert.Equal(2.5, missing.Value);
            }
        }

        [Fact]
        public void DocumentExtensionConvertsFormatsAndParsesInTheDocumentUnitsOfTheSpec()
        {
            using (var run = new HostRun())
            {
                var document = run.Host.OpenModel(run.Model(Model));
                Definition length = null, current = null;
                InTransaction(document, () =>
                {
                    length = GlobalParameter.Create(document, "Length", SpecTypeId.Length).GetDefinition();
                    current = GlobalParameter.Create(document, "Current", SpecTypeId.Current).GetDefinition();
                });
                Assert.Equal(304.8, document.GetUnitsConvertFactor(length), 9);
                Assert.Equal(1.0, document.ConvertToInternalUnits(length, 304.8), 9);
                Assert.Equal(string.Empty, document.GetUnitsConvertLabel(length));
                Assert.Equal("A", document.GetUnitsConvertLabel(current));
                Assert.Equal("12.50 A", document.GetUnitsConvertFormat(current, 12.5));
                Assert.True(document.GetUnitsConvertTryParse(length, "2 m", out var feet));
                Assert.Equal(2 / 0.3048, feet, 9);
                Assert.False(document.GetUnitsConvertTryParse(length, "two", out _));
            }
        }
    }
}
