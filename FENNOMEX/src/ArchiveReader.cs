using System.IO;
using ICSharpCode.SharpZipLib.Tar;

/// <summary>
/// Reads the entries of a tar archive from a stream: SharpZipLib's TarInputStream. Names are read
/// byte for byte, as the old tar format stores them.
/// </summary>
public sealed class ArchiveReader : TarInputStream
{
	/// <param name="blockFactor">Blocks of 512 bytes per record (20 gives 10240).</param>
	public ArchiveReader(Stream stream, int blockFactor)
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
	/// Sets whether closing this reader also closes the stream beneath it.
	/// </summary>
	public void SetStreamOwner(bool owner)
	{
		IsStreamOwner = owner;
	}

	/// <summary>
	/// Moves to the next entry, whose data Read then returns; null after the last one.
	/// </summary>
	public new ArchiveEntry GetNextEntry()
	{
		TarEntry entry = base.GetNextEntry();
		if( entry == null )
		{
			return null;
		}
		return new ArchiveEntry(entry);
	}
}
