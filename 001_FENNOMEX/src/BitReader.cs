using System;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

/// <summary>
/// Reads deflate input bit by bit, low bit first: SharpZipLib's StreamManipulator.
/// </summary>
internal sealed class BitReader : StreamManipulator {
    /// <summary>
    /// Returns the next n bits without consuming them, or -1 when fewer are available.
    /// </summary>
    public Int32 avj(Int32 n) {
        return PeekBits(n);
    }

    /// <summary>
    /// Consumes n bits that avj has shown.
    /// </summary>
    public void dhl(Int32 n) {
        DropBits(n);
    }
}
