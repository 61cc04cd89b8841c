/// <summary>
/// Holds an untyped object behind the DataValue overrides. CopyFrom overwrites this instance with
/// the source's cdh value and its GetValue result, then returns it. Clone returns a new ObjectItem
/// that refers to the same object.
/// </summary>
sealed class ObjectItem : DataValue
{
    private object value;

    public object GetValue2()
    {
        return this.value;
    }

    public void SetValue2(object newValue)
    {
        this.value = newValue;
    }

    public override object GetValue()
    {
        return GetValue2();
    }

    public override void SetValue(object newValue)
    {
        SetValue2(newValue);
    }

    public override DataValue CopyFrom(DataValue source)
    {
        this.cdi(source.cdh());
        SetValue2(source.GetValue());
        return this;
    }

    public override DataValue Clone()
    {
        ObjectItem rep = new ObjectItem();
        rep.SetValue2(this.value);
        rep.cdi(this.cdh());
        return rep;
    }
}
