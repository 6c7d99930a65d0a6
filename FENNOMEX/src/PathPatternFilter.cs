using ICSharpCode.SharpZipLib.Core;

/// <summary>
/// Accepts paths that match a name filter (regular expressions separated by ';', a leading '-'
/// excludes): SharpZipLib's PathFilter.
/// </summary>
public sealed class PathPatternFilter : PathFilter, IKeyState
{
	public PathPatternFilter(string filter)
		: base(filter)
	{
	}

	public bool IsBound(string name)
	{
		return IsMatch(name);
	}
}
