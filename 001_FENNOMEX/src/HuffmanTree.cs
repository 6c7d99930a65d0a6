using System;
using ICSharpCode.SharpZipLib.Zip.Compression;

/// <summary>
/// A deflate Huffman tree built from code lengths: SharpZipLib's InflaterHuffmanTree.
/// </summary>
internal sealed class HuffmanTree : InflaterHuffmanTree {
    public HuffmanTree(Byte[] codeLengths) : base(codeLengths) {
    }

    /// <summary>
    /// Reads one symbol, or returns a negative value when the input holds too few bits; nothing is
    /// consumed then.
    /// </summary>
    public Int32 bgf(BitReader input) {
        return GetSymbol(input);
    }
}
