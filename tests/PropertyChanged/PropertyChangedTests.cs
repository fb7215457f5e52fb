using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Autodesk.Revit.DB;
using jalviNo.Models;
using Xunit;

namespace zalrator.Tests.PropertyChanged
{
    /// <summary>
    /// PropertyChanged.Fody weaves jalviNo (010) and zalrator.SuperDimension (018). Their window view models name WPF
    /// types and cannot load under Mono: their woven setters are read from the built IL.
    /// </summary>
    public class PropertyChangedTests
    {
        /// <summary>The names of the methods that a setter calls, read from the built assembly's IL (metadata only: no
        /// type is loaded).</summary>
        static List<string> Calls(string assembly, string type, string property)
        {
            using (var pe = new PEReader(File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assembly))))
            {
                var md = pe.GetMetadataReader();
                string Name(EntityHandle h) =>
                    h.Kind == HandleKind.MethodDefinition ? md.GetString(md.GetMethodDefinition((MethodDefinitionHandle)h).Name) :
                    h.Kind == HandleKind.MemberReference ? md.GetString(md.GetMemberReference((MemberReferenceHandle)h).Name) :
                    Name(md.GetMethodSpecification((MethodSpecificationHandle)h).Method);
                var setter = md.MethodDefinitions.Select(md.GetMethodDefinition).Single(m =>
                    md.GetString(m.Name) == "set_" + property && md.GetString(md.GetTypeDefinition(m.GetDeclaringType()).Name) == type);
                var il = pe.GetMethodBody(setter.RelativeVirtualAddress).GetILBytes();
                var calls = new List<string>();
                for (var i = 0; i + 4 < il.Length; i++)
                    if ((il[i] == 0x28 || il[i] == 0x6F) && new[] { 0x06, 0x0A, 0x2B }.Contains(il[i + 4])) // call, callvirt of a method token
                    {
                        calls.Add(Name(MetadataTokens.EntityHandle(BitConverter.ToInt32(il, i + 1))));
                        i += 4;
                    }
                return calls;
            }
        }

        [Fact]
        public void ConduitTypeEntryOfTheWindowRaisesItsNameAndDescription()
        {
            var model = ElementIdModelExtensions.ToModel<ConduitTypeIdModel>(new ElementId(10));
            var changed = new List<string>();
            model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var name = typeof(ConduitTypeIdModel).GetProperty(nameof(ConduitTypeIdModel.Name));
            name.SetValue(model, "EMT");
            name.SetValue(model, "EMT");
            Assert.Equal(new[] { "Description", "Name" }, changed);
        }

        [Fact]
        public void WindowSettersCallTheirOnChangedAndRaisePropertyChanged()
        {
            Assert.Equal(new[] { "Equals", "Set", "OnConduitTypeChanged", "RaisePropertyChanged" }, Calls("jalviNo.dll", "EasyConduitViewModel", "ConduitType"));
            Assert.Equal(new[] { "Equals", "Set", "OnSizeChanged", "RaisePropertyChanged" }, Calls("jalviNo.dll", "EasyConduitViewModel", "Size"));
            Assert.Equal(new[] { "Equals", "RaisePropertyChanged" }, Calls("zalrator.SuperDimension.dll", "MainViewModel", "DimensionSelected"));
        }
    }
}
