/*
 * Drives a ByteRangeMapper for one direction. The constructor initializes the mapper and caches
 * its start and end indices, which Transform() and Capacity() return. The six-argument Transform
 * creates a segment from the input range, writes it, and returns whatever ClearTail returns for
 * that segment and output position.
 */
using System.Security.Cryptography;

internal sealed class BlockCipherSession : ITransformer
{
    public BlockCipherSession(bool forward, BitSource source)
    {
        this.mapper = new ByteRangeMapper();
        this.mapper.Initialize(forward, source);
        this.startIndex = this.mapper.GetStartIndex();
        this.endIndex = this.mapper.GetEndIndex();
    }
    public int Transform()
    {
        return this.startIndex;
    }
    public int Capacity()
    {
        return this.endIndex;
    }
    public int Transform(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        Block segment = this.mapper.CreateSegment(input, inputOffset, inputCount);
        Block written = this.mapper.WriteSegment(segment);
        return this.mapper.ClearTail(written, output, outputOffset);
    }
    private ByteRangeMapper mapper;
    private readonly int startIndex;
    private readonly int endIndex;
}
