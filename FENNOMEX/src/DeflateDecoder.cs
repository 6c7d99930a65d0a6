/*
 * Reads the header of a dynamic-Huffman deflate block as a resumable state machine. It reads the
 * literal/length, distance and code-length counts, then the code-length code, then every literal
 * and distance code length, expanding the run-length codes 16, 17 and 18. When the
 * StreamManipulator runs short of bits, DecodeDynamicBlock returns false and keeps state, index
 * and the partial arrays, so calling it again with more input continues where it stopped. Once all
 * lengths are filled it returns true, and GetLiteralLengths and GetDistanceLengths split the
 * lengths array into the two InflaterHuffmanTree tables.
 */
using System;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

internal sealed class DeflateDecoder {
    /// <summary>
    /// Indexed by symbol minus 16: code 16 repeats the previous length 3 to 6 times (2 extra bits),
    /// 17 repeats zero 3 to 10 times (3 bits), and 18 repeats zero 11 to 138 times (7 bits).
    /// </summary>
    private static readonly Int32[] RepeatMinimums = { 3, 3, 11 };
    private static readonly Int32[] RepeatBits = { 2, 3, 7 };

    /// <summary>
    /// Gives the slot each code-length code length is stored to, in the order they arrive; slots
    /// past codeLengthCount keep the 0 of the fresh 19-entry array.
    /// </summary>
    private static readonly Int32[] CodeLengthOrder = {16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13,
    2, 14, 1, 15};

    private Byte[] codeLengthLengths;
    private Byte[] lengths;
    private InflaterHuffmanTree codeLengthTree;
    private Int32 state = 0;
    private Int32 literalCount;
    private Int32 distanceCount;
    private Int32 codeLengthCount;
    private Int32 totalCount;
    private Int32 repeatSymbol;
    private Byte lastLength;
    private Int32 index;

    public Boolean DecodeDynamicBlock(StreamManipulator input) {
        Int32 bits, symbol, repeatBitCount, repeatCount;

        while (true) {
            switch (state) {
                case 0:
                    literalCount = input.PeekBits(5);
                    if (literalCount < 0) return false;
                    literalCount += 257;
                    input.DropBits(5);
                    state = 1;
                    continue;

                case 1:
                    distanceCount = input.PeekBits(5);
                    if (distanceCount < 0) return false;
                    distanceCount++;
                    input.DropBits(5);
                    totalCount = literalCount + distanceCount;
                    lengths = new Byte[totalCount];
                    state = 2;
                    continue;

                case 2:
                    codeLengthCount = input.PeekBits(4);
                    if (codeLengthCount < 0) return false;
                    codeLengthCount += 4;
                    input.DropBits(4);
                    codeLengthLengths = new Byte[19];
                    index = 0;
                    state = 3;
                    continue;

                case 3:
                    for (; index < codeLengthCount; index++) {
                        if ((bits = input.PeekBits(3)) < 0) return false;
                        input.DropBits(3);
                        codeLengthLengths[CodeLengthOrder[index]] = (Byte)bits;
                    }

                    codeLengthTree = new InflaterHuffmanTree(codeLengthLengths);
                    codeLengthLengths = null;
                    index = 0;
                    state = 4;
                    continue;

                case 4:
                    // The mask passes only 0 to 15, which are plain lengths; 16 to 18 and a
                    // negative out-of-input result fall through to the checks below.
                    while (((symbol = codeLengthTree.GetSymbol(input)) & ~15) == 0) {
                        lengths[index++] = lastLength = (Byte)symbol;
                        if (index == totalCount) return true;
                    }

                    if (symbol < 0) return false;

                    // 17 and 18 repeat zero, but 16 repeats the last length, so 16 cannot be the
                    // first symbol.
                    if (symbol >= 17) {
                        lastLength = 0;
                    }
                    else if (index == 0) {
                        throw new SharpZipBaseException();
                    }

                    repeatSymbol = symbol - 16;
                    state = 5;
                    continue;

                case 5:
                    repeatBitCount = RepeatBits[repeatSymbol];
                    repeatCount = input.PeekBits(repeatBitCount);
                    if (repeatCount < 0) return false;
                    input.DropBits(repeatBitCount);
                    // Example: symbol 18 with extra bits 5 gives 5 + 11 = 16 zero lengths.
                    repeatCount += RepeatMinimums[repeatSymbol];

                    if (index + repeatCount > totalCount) throw new SharpZipBaseException();

                    while (repeatCount-- > 0) lengths[index++] = lastLength;

                    if (index == totalCount) return true;

                    state = 4;
                    continue;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Valid only after DecodeDynamicBlock has returned true; the first literalCount lengths form
    /// the literal/length table and the rest form the distance table.
    /// </summary>
    public InflaterHuffmanTree GetLiteralLengths() {
        Byte[] literalLengths = new Byte[literalCount];
        Array.Copy(lengths, 0, literalLengths, 0, literalCount);
        return new InflaterHuffmanTree(literalLengths);
    }

    public InflaterHuffmanTree GetDistanceLengths() {
        Byte[] distanceLengths = new Byte[distanceCount];
        Array.Copy(lengths, literalCount, distanceLengths, 0, distanceCount);
        return new InflaterHuffmanTree(distanceLengths);
    }
}
