/*
 * Base DataValue whose GetValue and SetValue throw InvalidOperationException unless a subclass
 * overrides them.
 */
using System;

internal abstract class ValueHolderBase : DataValue {
    public override Object GetValue() {
        throw new InvalidOperationException();
    }

    public override void SetValue(Object value) {
        throw new InvalidOperationException();
    }
}
