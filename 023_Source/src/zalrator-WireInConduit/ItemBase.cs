/*
 * Serializable abstract base holding the Label shared by BoolItem, ShowItem and TextItem.
 */
using System;

namespace zalrator.WireInConduit;

[Serializable]
public abstract class ItemBase
{
    private string label;

    public string Label
    {
        get
        {
            return this.label;
        }
        set
        {
            this.label = value;
        }
    }
}
