using System;
using ICSharpCode.SharpZipLib.Core;

/// <summary>
/// Event data for a path DirectoryWalker failed on, with the exception: SharpZipLib's
/// ScanFailureEventArgs. A handler clears ContinueRunning to stop the scan.
/// </summary>
public sealed class DataPacket : ScanFailureEventArgs
{
	public DataPacket(string name, Exception e)
		: base(name, e)
	{
	}

	/// <summary>
	/// Whether the scan goes on.
	/// </summary>
	public bool ddi()
	{
		return ContinueRunning;
	}
}
