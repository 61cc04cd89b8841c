/*
 * A DataValue whose payload is a reflected MethodBase, with 21 as its value kind. It supports
 * copying from another value of the same kind, cloning, and reading the method's native entry
 * point.
 */
using System;
using System.Reflection;

internal sealed class MethodReference : DataValue {
    private const int MethodValueKind = 21;

    private System.Reflection.MethodBase method;

    public System.Reflection.MethodBase GetMethod() {
        return method;
    }

    public void SetMethod(System.Reflection.MethodBase methodBase) {
        method = methodBase;
    }

    public IntPtr GetMethodPointer() {
        // This throws NullReferenceException if no method has been set.
        return GetMethod().MethodHandle.GetFunctionPointer();
    }

    public override object GetValue() {
        return GetMethod();
    }

    public override void SetValue(object value) {
        SetMethod((System.Reflection.MethodBase)value);
    }

    public override DataValue CopyFrom(DataValue value) {
        // Flags are copied before the kind check, so a mismatched source still overwrites the
        // flags before the exception is thrown.
        SetFlags(value.GetFlags());
        if (value.GetValueKind() == MethodValueKind) {
            SetMethod(((MethodReference)value).GetMethod());
        } else {
            throw new ArgumentOutOfRangeException();
        }

        return this;
    }

    public override DataValue Clone() {
        var component = new MethodReference();
        // The clone holds the same MethodBase object, not a copy of it.
        component.SetMethod(method);
        component.SetFlags(GetFlags());

        return component;
    }
}
