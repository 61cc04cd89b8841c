/*
 * Holds a 16-bit signed value as a DataValue that converts from boxed numbers and from other
 * DataValue kinds. The casts narrow without range checks under the default unchecked context. The
 * Convert paths throw OverflowException when the value is out of range.
 */
using System;

internal sealed class ShortValue : DataValue {
	private short value;

	public short Value() {
		return value;
	}

	public void Value(short value) {
		this.value = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object ReadBoxed() {
		return Value();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void WriteBoxed(object obj) {
		// Wider integers wrap: boxed int 70000 becomes 70000 - 65536 = 4464. Floats and doubles
		// truncate toward zero, so 3.9 gives 3.
		if (obj is int) {
			Value((short)(int)obj);
			return;
		}
		if (obj is long) {
			Value((short)(long)obj);
			return;
		}
		if (obj is ushort) {
			Value((short)(ushort)obj);
			return;
		}
		if (obj is uint) {
			Value((short)(uint)obj);
			return;
		}
		if (obj is ulong) {
			Value((short)(ulong)obj);
			return;
		}
		if (obj is float) {
			Value((short)(float)obj);
			return;
		}
		if (obj is double) {
			Value((short)(double)obj);
			return;
		}
		// Boxed short, byte, sbyte, decimal and other convertible values go through
		// Convert.ToInt16, which rounds fractions and returns 0 for null.
		Value(Convert.ToInt16(obj));
	}

	public override DataValue Clone() {
		ShortValue copy = new ShortValue();
		copy.Value(value);
		copy.SetFlags(GetFlags());
		return copy;
	}

	public override DataValue CopyFrom(DataValue rhs) {
		// Flags are taken before the kind check, so an unsupported source still changes them
		// before the throw.
		this.SetFlags(rhs.GetFlags());
		switch (rhs.GetKind()) {
		case 15:
			// The byte value passes through Convert.ToByte and then widens without loss.
			Value((short)Convert.ToByte(((ByteWrapper)rhs).GetValue()));
			break;
		case 12:
			Value((short)((DoubleValue)rhs).GetValue());
			break;
		case 17:
			Value((short)((SByteValue)rhs).GetValue());
			break;
		case 26:
			Value(((ShortValue)rhs).Value());
			break;
		case 1:
			Value((short)((IdentifiedNode)rhs).GetValue());
			break;
		case 13:
			Value((short)((LongValue)rhs).GetValue());
			break;
		case 19:
			Value(Convert.ToInt16((object)((EnumValueWrapper)rhs).GetValue()));
			break;
		case 16:
			Value((short)((SByteVariant)rhs).GetValue());
			break;
		case 3:
			Value((short)((UIntValue)rhs).GetValue());
			break;
		case 14:
			Value((short)((UInt64Value)rhs).Value());
			break;
		case 8:
			Value((short)((DoubleWrapper)rhs).GetValue());
			break;
		case 22:
			Value((short)((FloatValue)rhs).GetValue());
			break;
		case 0:
			Value((short)(int)((PointerValue)rhs).GetPointer());
			break;
		case 7:
			Value(Convert.ToInt16(((ObjectItem)rhs).GetValue2()));
			break;
		case 2:
		case 4:
		case 5:
		case 6:
		case 9:
		case 10:
		case 11:
		case 18:
		case 20:
		case 21:
		case 23:
		case 24:
		case 25:
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
