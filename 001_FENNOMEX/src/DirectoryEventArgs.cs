/// <summary>
/// Event data for a directory DirectoryWalker enters, telling whether any of its files matched.
/// </summary>
public sealed class DirectoryEventArgs : PathEventArgs
{
	private bool hasMatchingFiles;

	public DirectoryEventArgs(string name, bool hasMatchingFiles)
		: base(name)
	{
		this.hasMatchingFiles = hasMatchingFiles;
	}

	public bool HasMatchingFiles
	{
		get { return hasMatchingFiles; }
	}
}
