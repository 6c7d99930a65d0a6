using System.IO;
using ICSharpCode.SharpZipLib.Tar;

/// <summary>
/// Writes a tar archive to a stream: SharpZipLib's TarOutputStream. Names are written byte for
/// byte, as the old tar format stores them.
/// </summary>
public sealed class ArchiveWriter : TarOutputStream
{
	/// <param name="blockFactor">Blocks of 512 bytes per record (20 gives 10240).</param>
	public ArchiveWriter(Stream stream, int blockFactor)
		: base(stream, blockFactor, null)
	{
	}

	/// <summary>
	/// The record size in bytes.
	/// </summary>
	public int GetBufferSize()
	{
		return RecordSize;
	}

	/// <summary>
	/// Sets whether closing this writer also closes the stream beneath it.
	/// </summary>
	public void SetStreamOwner(bool owner)
	{
		IsStreamOwner = owner;
	}

	/// <summary>
	/// Writes the header of an entry; its data follows through Write, then CloseEntry.
	/// </summary>
	public void PutNextEntry(ArchiveEntry entry)
	{
		PutNextEntry(entry.entry);
	}
}
