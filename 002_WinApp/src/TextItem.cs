/*
 * Holds a text value that can be filled from another text item or from an object item holding a
 * string.
 */
using System;

sealed class TextItem : DataValue
{
    private string text;

    public string GetText()
    {
        return this.text;
    }

    public void SetText(string value)
    {
        this.text = value;
    }

    public override object GetValue()
    {
        return GetText();
    }

    public override void SetValue(object value)
    {
        SetText((string)value);
    }

    public override DataValue CopyFrom(DataValue source)
    {
        this.cdi(source.cdh());
        // Only kinds 7 and 10 are accepted, and the source is cast according to its kind: 7 as
        // ObjectItem and 10 as TextItem. Any other kind throws, but only after the cdh value has
        // already been copied.
        int kind = source.cdg();
        if (kind != 7)
        {
            if (kind != 10)
            {
                throw new ArgumentOutOfRangeException();
            }
            SetText(((TextItem)source).GetText());
        }
        else
        {
            SetText((string)((ObjectItem)source).GetValue2());
        }
        return this;
    }

    public override DataValue Clone()
    {
        TextItem rep = new TextItem();
        rep.SetText(this.text);
        rep.cdi(this.cdh());
        return rep;
    }
}
