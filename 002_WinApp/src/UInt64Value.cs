/*
 * Holds a 64-bit unsigned value as a DataValue filled from boxed numbers or from other DataValue
 * kinds. Unlike ShortValue, it also accepts kind 20, and it casts the pointer kind through long
 * rather than int.
 */
using System;

internal sealed class UInt64Value : DataValue {
	private ulong value;

	public ulong Value() {
		return value;
	}

	public void Value(ulong value) {
		this.value = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object ReadBoxed() {
		return Value();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void WriteBoxed(object obj) {
		// Signed sources wrap under the default unchecked context, so boxed int -1 becomes
		// 18446744073709551615.
		if (obj is short) {
			Value((ulong)(short)obj);
			return;
		}
		if (obj is int) {
			Value((ulong)(int)obj);
			return;
		}
		if (obj is long) {
			Value((ulong)(long)obj);
			return;
		}
		if (obj is float) {
			Value((ulong)(float)obj);
			return;
		}
		if (obj is double) {
			Value((ulong)(double)obj);
			return;
		}
		// Byte, ushort, uint, ulong, decimal and other values use Convert.ToUInt64, which throws
		// OverflowException on negatives and returns 0 for null.
		Value(Convert.ToUInt64(obj));
	}

	public override DataValue Clone() {
		UInt64Value copy = new UInt64Value();
		copy.Value(value);
		copy.SetFlags(GetFlags());
		return copy;
	}

	public override DataValue CopyFrom(DataValue rhs) {
		// Flags are taken first, so a source whose kind ends in the throw still changes them.
		this.SetFlags(rhs.GetFlags());
		switch (rhs.GetKind()) {
		case 15:
			Value((ulong)Convert.ToByte(((ByteWrapper)rhs).GetValue()));
			break;
		case 12:
			Value((ulong)((DoubleValue)rhs).GetValue());
			break;
		case 26:
			Value((ulong)((ShortValue)rhs).Value());
			break;
		case 1:
			Value((ulong)((IdentifiedNode)rhs).GetValue());
			break;
		case 17:
			Value((ulong)((SByteValue)rhs).GetValue());
			break;
		case 16:
			Value((ulong)((SByteVariant)rhs).GetValue());
			break;
		case 3:
			Value((ulong)((UIntValue)rhs).GetValue());
			break;
		case 13:
			Value((ulong)((LongValue)rhs).GetValue());
			break;
		case 14:
			Value(((UInt64Value)rhs).Value());
			break;
		case 19:
			// Enum and object sources convert with range checks, unlike the plain casts in the
			// other cases.
			Value(Convert.ToUInt64((object)((EnumValueWrapper)rhs).GetValue()));
			break;
		case 7:
			Value(Convert.ToUInt64(((ObjectItem)rhs).GetValue2()));
			break;
		case 0:
			Value((ulong)(long)((PointerValue)rhs).GetPointer());
			break;
		case 20:
			Value((ulong)((UIntPtrValue)rhs).GetValue());
			break;
		case 22:
			Value((ulong)((FloatValue)rhs).GetValue());
			break;
		case 8:
			Value((ulong)((DoubleWrapper)rhs).GetValue());
			break;
		case 2:
		case 4:
		case 5:
		case 6:
		case 9:
		case 10:
		case 11:
		case 18:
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
