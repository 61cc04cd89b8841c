/// <summary>
/// Stores three signed and four unsigned counters behind get/set pairs that keep values unchanged,
/// with no range checks or relations between them.
/// </summary>
internal sealed class ControlState {
	private int _index;
	private int _length;
	private uint _offset;
	private uint _size;
	private uint _capacity;
	private uint _limit;

	public int GetIndex() {
		return _index;
	}

	public void SetIndex(int value) {
		_index = value;
	}

	public int GetLength() {
		return _length;
	}

	public void SetLength(int value) {
		_length = value;
	}

	public uint GetOffset() {
		return _offset;
	}

	public void SetOffset(uint value) {
		_offset = value;
	}

	public uint GetSize() {
		return _size;
	}

	public void SetSize(uint value) {
		_size = value;
	}

	public uint GetCapacity() {
		return _capacity;
	}

	public void SetCapacity(uint value) {
		_capacity = value;
	}

	public uint GetLimit() {
		return _limit;
	}

	public void SetLimit(uint value) {
		_limit = value;
	}
}
