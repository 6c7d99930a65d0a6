using System;
using ICSharpCode.SharpZipLib.Core;

/// <summary>
/// Event data for a path found by DirectoryWalker: SharpZipLib's ScanEventArgs. A handler clears
/// ContinueRunning to stop the scan.
/// </summary>
public class PathEventArgs : ScanEventArgs
{
	public PathEventArgs(string name)
		: base(name)
	{
	}

	/// <summary>
	/// Whether the scan goes on.
	/// </summary>
	public bool dnv()
	{
		return ContinueRunning;
	}
}
