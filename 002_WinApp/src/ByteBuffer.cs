/*
 * Holds the state of an in-memory byte stream over a byte array: its bounds (origin, position,
 * length, capacity) and flags for growing, writing and being open. The three constructors set up
 * an empty growable buffer, a view over a whole array, or a fixed window into part of one.
 */
using System;

internal sealed class ByteBuffer : SeekableStream, IDisposable
{
    public ByteBuffer(int capacity)
    {
        if (capacity < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        this.buffer = new byte[capacity];
        this.capacity = capacity;
        this.expandable = true;
        this.writable = true;
        this.origin = 0;
        this.isOpen = true;
    }
    public ByteBuffer(byte[] buffer, bool writable)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException();
        }
        this.buffer = buffer;
        // Wrapping a caller's array leaves expandable at its default false.
        this.length = buffer.Length;
        this.capacity = buffer.Length;
        this.writable = writable;
        this.origin = 0;
        this.isOpen = true;
    }
    public ByteBuffer(byte[] buffer, int index, int count, bool writable)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException();
        }
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        // Written as a subtraction so that index + count is only stored after it is known to fit
        // in the array, given that index is already non-negative.
        if (buffer.Length - index < count)
        {
            throw new ArgumentException();
        }
        this.buffer = buffer;
        // The window starts at index: with index 4 and count 10, origin and position are 4 while
        // length and capacity are 14, an absolute end inside the shared array.
        this.position = index;
        this.origin = index;
        this.capacity = index + count;
        this.length = index + count;
        this.writable = writable;
        this.expandable = false;
        this.isOpen = true;
    }
    private byte[] buffer;
    private int origin;
    private int position;
    private int length;
    private int capacity;
    private bool expandable;
    private bool writable;
    private bool isOpen;
    private bool exposable;
}
