using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Base class for storages that provide the streams of an archive.
/// </summary>
public abstract class StorageBase : IStreamFilter
{
	private FileUpdateMode target;

	#region stream methods
	public abstract Stream GetStream();
	public abstract Stream CreateTempFile(Stream stream);
	public abstract Stream GetStream(Stream stream);
	public abstract Stream GetOutputStream();
	public abstract void ReleaseStreamResources();

	/// <summary>
	/// The filtering step of IStreamFilter is CreateTempFile.
	/// </summary>
	public Stream FilterStream(Stream stream)
	{
		return CreateTempFile(stream);
	}
	#endregion

	/// <summary>
	/// The target is fixed at construction and exposed through Target.
	/// </summary>
	protected StorageBase(FileUpdateMode target)
	{
		this.target = target;
	}

	public FileUpdateMode Target
	{
		get { return target; }
	}
}
