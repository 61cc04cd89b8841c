/*
 * Represents a typed value that stands for one element of an array: it holds an array reference
 * and a long offset, and reads or writes only that element through Array.GetValue and
 * Array.SetValue. LoadFrom and Clone copy the reference and offset, not the array contents.
 */
using System;

internal sealed class ArrayCursor : TypedValue
{
    public Array GetBuffer()
    {
        return this.buffer;
    }
    public void SetBuffer(Array value)
    {
        this.buffer = value;
    }
    public long GetOffset()
    {
        return this.offset;
    }
    public void SetOffset(long value)
    {
        this.offset = value;
    }
    public override object __n2dcbae9decd4f789d61e0020()
    {
        return this.buffer.GetValue(this.offset);
    }
    public override void SetValue3(object value)
    {
        this.buffer.SetValue(value, this.offset);
    }
    public override DataValue LoadFrom(DataValue value)
    {
        this.cdi(value.cdh());
        // Any source whose cdg() differs from 24 throws ArgumentOutOfRangeException before the
        // cast below.
        if (value.cdg() != 24)
        {
            throw new ArgumentOutOfRangeException();
        }
        ArrayCursor other = (ArrayCursor)value;
        this.SetBuffer(other.GetBuffer());
        this.SetOffset(other.GetOffset());
        this.SetValueType(other.GetValueType());
        return this;
    }
    public override DataValue Clone()
    {
        // The clone shares the same array, so a write through either cursor shows through the
        // other.
        ArrayCursor clone = new ArrayCursor
        {
            buffer = this.buffer,
            offset = this.offset
        };
        clone.SetValueType(this.GetValueType());
        clone.cdi(this.cdh());
        return clone;
    }
    public override bool IsEqualTo(TypedValue value)
    {
        ArrayCursor other = (ArrayCursor)value;
        // Buffers are compared by reference, so two cursors over equal but distinct arrays are
        // unequal.
        return this.GetOffset() == other.GetOffset() && this.GetBuffer() == other.GetBuffer();
    }
    private Array buffer;
    private long offset;
}
