/*
 * Wraps a boxed value type, or null, as DataValue kind 25; the constructor and the setter reject
 * any reference-type object. CopyFrom copies an ObjectValue of the same struct type field by field
 * into the existing box and replaces the reference in the other cases. Other kinds are read
 * through ObjectItem or ReadBoxed.
 */
using System;

internal sealed class ObjectValue : DataValue {
	private object value;

	public ObjectValue(object value) : base(25) {
		if (value != null && !(value is ValueType)) {
			throw new ArgumentException();
		}
		this.value = value;
	}

	public object Value() {
		return value;
	}

	public void Value(object value) {
		if (value != null && !(value is ValueType)) {
			throw new ArgumentException();
		}
		this.value = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object ReadBoxed() {
		return this.Value();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void WriteBoxed(object obj) {
		this.Value(obj);
	}

	private static bool IsSimpleClass(Type type) {
		// Only a generic type that matches these StringTable namespace and name entries is refused
		// field copying, and it is replaced whole instead.
		if (type.IsGenericType && type.Namespace == StringTable.ctw(-2106700671)) {
			string name = type.Name;
			if (name == StringTable.ctw(-2106700620) || name == StringTable.ctw(-2106700629)) {
				return false;
			}
		}
		return true;
	}

	public override DataValue CopyFrom(DataValue rhs) {
		this.SetFlags(rhs.GetFlags());
		switch (rhs.GetKind()) {
		case 7:
			this.Value(((ObjectItem)rhs).GetValue2());
			break;
		case 25:
			object source = ((ObjectValue)rhs).Value();
			object target = this.Value();
			if (target != null && source != null) {
				Type type = target.GetType();
				if (!type.IsPrimitive && !type.IsEnum && type == source.GetType() && IsSimpleClass(type)) {
					// Writing into the existing box keeps the same object, so every reference to
					// that box sees the new field values.
					foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)) {
						field.SetValue(target, field.GetValue(source));
					}
					break;
				}
			}
			this.Value(source);
			break;
		default:
			// A reference-type result from ReadBoxed makes the setter throw ArgumentException.
			this.Value(rhs.ReadBoxed());
			break;
		}
		return this;
	}

	public override DataValue Clone() {
		// A boxed struct is copied, since CopyFrom writes into the box in place.
		ObjectValue copy = new ObjectValue(System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(value));
		copy.SetFlags(GetFlags());
		return copy;
	}
}
