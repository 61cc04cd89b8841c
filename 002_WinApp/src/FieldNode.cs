/*
 * Pairs a reflected field with the object instance it came from and an optional parent holder, as
 * a DataValue that can be copied or cloned. CopyFrom takes the instance and field from another
 * kind 18 node but keeps its own parent. Clone copies the instance, field, parent and flags.
 */
using System;
using System.Reflection;

internal sealed partial class FieldNode : ValueHolderBase {
	private object instance;
	private FieldInfo field;
	private ValueHolderBase parent;

	public FieldNode(FieldInfo field, object instance) : this() {
		SetField(field);
		SetInstance(instance);
	}

	public FieldNode(FieldInfo field, object instance, ValueHolderBase parent) : this(field, instance) {
		SetParent(parent);
	}

	public object Value() {
		return instance;
	}

	private void SetInstance(object value) {
		instance = value;
	}

	public FieldInfo Field() {
		return field;
	}

	private void SetField(FieldInfo value) {
		field = value;
	}

	public ValueHolderBase Parent() {
		return parent;
	}

	private void SetParent(ValueHolderBase value) {
		parent = value;
	}

	public override DataValue CopyFrom(DataValue rhs) {
		// Flags are copied before the kind check, so a rejected source still leaves its flags
		// here.
		this.SetFlags(rhs.GetFlags());
		if (rhs.GetKind() == 18) {
			FieldNode other = (FieldNode)rhs;
			SetInstance(other.Value());
			SetField(other.Field());
		} else {
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override DataValue Clone() {
		FieldNode copy = new FieldNode();
		copy.SetInstance(Value());
		copy.SetField(Field());
		copy.SetParent(Parent());
		copy.SetFlags(GetFlags());
		return copy;
	}
}
