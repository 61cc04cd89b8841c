/*
 * Byte store behind IByteStream. Each byte is passed through Encrypt with its index on write and
 * through Decrypt with the same index on read.
 */
using System;
using System.Collections.Generic;

sealed partial class ByteList : IByteStream, IDisposable
{
    List<Byte> buffer = new List<Byte>();

    public ByteList()
    {
    }

    public int Read()
    {
        return buffer.Count;
    }

    public void Write()
    {
        buffer.Clear();
    }

    /// <summary>
    /// Returns a new empty list, so the contents are not carried over.
    /// </summary>
    public IByteStream Duplicate()
    {
        return new ByteList();
    }

    public void Dispose()
    {
        Write();
        buffer = null;
    }

    public void Read(int offset, out Byte value)
    {
        value = Decrypt(buffer[offset], offset);
    }

    public void Write(int offset, ref Byte value)
    {
        int count = buffer.Count;
        while (true)
        {
            // Writing past the end first appends encoded zeros for each missing index. For
            // example, with count 2 and offset 4, zeros go to 2 and 3 and the value goes to 4.
            if (offset < count)
            {
                buffer[offset] = Encrypt(value, offset);
                return;
            }
            if (offset == count)
            {
                buffer.Add(Encrypt(value, count));
                return;
            }
            buffer.Add(Encrypt(0, count));
            count++;
        }
    }
}
