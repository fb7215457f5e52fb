/*
 * Labelled text value whose ToString fills the StringTable.gW format with Label and Value, like
 * ShowItem and BoolItem.
 */
using System;
using Resources;

namespace zalrator.WireInConduit;

[Serializable]
public class TextItem : ItemBase
{
    private string value;

    public string Value
    {
        get
        {
            return this.value;
        }
        set
        {
            this.value = value;
        }
    }

    public override string ToString()
    {
        return string.Format(StringTable.gW(), base.Label, this.Value);
    }
}
