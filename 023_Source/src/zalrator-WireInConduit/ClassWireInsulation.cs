/*
 * Serializable copy of a Revit insulation type that keeps only the name, copied in by Set.
 */
using System;
using Autodesk.Revit.DB.Electrical;

namespace zalrator.WireInConduit;

[Serializable]
public class ClassWireInsulation
{
    private string name;

    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
        }
    }

    public ClassWireInsulation Set(InsulationType value)
    {
        this.Name = value.Name;
        return this;
    }
}
