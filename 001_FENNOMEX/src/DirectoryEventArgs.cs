/// <summary>
/// Event data for a directory DirectoryWalker enters (whether any of its files matched is not kept:
/// no handler reads it).
/// </summary>
public sealed class DirectoryEventArgs : PathEventArgs
{
	public DirectoryEventArgs(string name, bool hasMatchingFiles)
		: base(name)
	{
	}
}
