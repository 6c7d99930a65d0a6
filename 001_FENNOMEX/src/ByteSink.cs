using ICSharpCode.SharpZipLib.Zip.Compression;

/// <summary>
/// Takes the compressed bytes of a zip entry and inflates them: SharpZipLib's Inflater, reading raw
/// deflate data as zip entries hold it (no zlib header).
/// </summary>
public sealed class ByteSink : Inflater
{
	public ByteSink()
		: base(true)
	{
	}

	/// <summary>
	/// Hands count bytes from offset to the inflater as its next input.
	/// </summary>
	public void Write(byte[] buffer, int offset, int count)
	{
		SetInput(buffer, offset, count);
	}
}
