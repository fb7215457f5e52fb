// Part of the stand-in for Autodesk Revit: the id of an add-in.
using System;

namespace Autodesk.Revit.DB
{
    public partial class AddInId
    {
        readonly string name;

        public AddInId(Guid val) : this(val, null) { }

        internal AddInId(Guid val, string name) { GUID = val; this.name = name; }

        public Guid GUID { get; }

        public string GetAddInName() => name ?? "";

        public Guid GetGUID() => GUID;
    }
}
