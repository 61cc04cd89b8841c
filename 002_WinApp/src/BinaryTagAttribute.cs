/*
 * Attribute that attaches a byte payload to a single target. A lone byte is wrapped in a
 * one-element array, while an array argument is stored by reference as passed.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
[Marker]
sealed class BinaryTagAttribute : Attribute
{
    public readonly byte[] Payload;

    public BinaryTagAttribute(byte value)
    {
        Payload = new[] { value };
    }

    public BinaryTagAttribute(byte[] values)
    {
        Payload = values;
    }
}
