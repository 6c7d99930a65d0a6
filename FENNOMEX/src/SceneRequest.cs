using System;
using System.IO;
using ICSharpCode.SharpZipLib.Tar;

/// <summary>
/// Adds files to and extracts files from an archive.
/// </summary>
public sealed class SceneRequest : IDisposable
{
	#region fields
	/// <summary>
	/// Progress handlers get each entry before it is extracted or added, and again with a message
	/// when extraction skips it.
	/// </summary>
	ErrorHandler progressHandler;
	bool overwriteOnExtract;
	bool convertLineEndings;

	int userId;
	int groupId;
	string stripPrefix;
	string addPrefix;
	bool metadataOverride;

	/// <summary>
	/// Open and Create set exactly one of reader and writer. Extraction uses reader and adding uses
	/// writer.
	/// </summary>
	ArchiveReader reader;
	ArchiveWriter writer;
	/// <summary>
	/// Set once by ReleaseResources. After that, every accessor that checks it throws
	/// ObjectDisposedException.
	/// </summary>
	bool closed;

	string userName = string.Empty;
	string groupName = string.Empty;
	#endregion

	#region constructor
	protected SceneRequest()
	{
	}

	protected SceneRequest(ArchiveReader archive)
	{
		if( archive == null )
		{
			throw new ArgumentNullException("archive");
		}

		this.reader = archive;
	}

	protected SceneRequest(ArchiveWriter archive)
	{
		if( archive == null )
		{
			throw new ArgumentNullException("archive");
		}

		this.writer = archive;
	}
	#endregion

	#region progress handler
	/// <summary>
	/// Registers a handler that is called for each processed entry.
	/// </summary>
	public void AddProgressHandler(ErrorHandler handler)
	{
		// Lock-free add: the combined delegate is stored only if the field still holds the value
		// read. Otherwise the loop retries with the newer value, so concurrent adds and removes
		// are not lost.
		ErrorHandler h = progressHandler;
		ErrorHandler i;
		do
		{
			i = h;
			var j = (ErrorHandler)Delegate.Combine(i, handler);
			h = System.Threading.Interlocked.CompareExchange<ErrorHandler>(ref progressHandler, j, i);
		} while (h != (object)i);
	}

	/// <summary>
	/// Unregisters a handler that is called for each processed entry.
	/// </summary>
	public void RemoveProgressHandler(ErrorHandler handler)
	{
		// Same retry loop as AddProgressHandler. Removing the last handler leaves the field null.
		ErrorHandler h = progressHandler;
		ErrorHandler i;
		do
		{
			i = h;
			var j = (ErrorHandler)Delegate.Remove(i, handler);
			h = System.Threading.Interlocked.CompareExchange<ErrorHandler>(ref progressHandler, j, i);
		} while (h != (object)i);
	}

	protected void OnEntryProcessed(ArchiveEntry entry, string info)
	{
		// Copied to a local so a concurrent removal cannot null the field between the check and
		// the call.
		var handler = progressHandler;
		if( handler != null )
		{
			// info is null for a processed entry and a short message when extraction skips it.
			handler(this, entry, info);
		}
	}
	#endregion

	#region Open / Create methods
	/// <summary>
	/// Opens a stream for extracting entries.
	/// </summary>
	public static SceneRequest Open(Stream stream)
	{
		if( stream == null )
		{
			throw new ArgumentNullException("stream");
		}

		// An existing ArchiveReader is used as is; any other stream is wrapped with a buffer size
		// of 20.
		var archiveReader = stream as ArchiveReader;
		SceneRequest result;
		if( archiveReader != null )
		{
			result = new SceneRequest(archiveReader);
		}
		else
		{
			result = Open(stream, 20);
		}
		return result;
	}

	/// <summary>
	/// Opens a stream for extracting entries with a specific buffer size.
	/// </summary>
	public static SceneRequest Open(Stream stream, int bufferSize)
	{
		if( stream == null )
		{
			throw new ArgumentNullException("stream");
		}
		// Rejected so an ArchiveReader is never wrapped inside another one; Open(Stream) accepts
		// it directly.
		if( stream is ArchiveReader )
		{
			throw new ArgumentException("RescropingStream can not be buffered");
		}

		return new SceneRequest(new ArchiveReader(stream, bufferSize));
	}

	/// <summary>
	/// Opens a stream for adding entries.
	/// </summary>
	public static SceneRequest Create(Stream stream)
	{
		if( stream == null )
		{
			throw new ArgumentNullException("stream");
		}

		// Mirrors Open: an existing ArchiveWriter is used directly and other streams are wrapped.
		var archiveWriter = stream as ArchiveWriter;
		SceneRequest result;
		if( archiveWriter != null )
		{
			result = new SceneRequest(archiveWriter);
		}
		else
		{
			result = Create(stream, 20);
		}
		return result;
	}

	/// <summary>
	/// Opens a stream for adding entries with a specific buffer size.
	/// </summary>
	public static SceneRequest Create(Stream stream, int bufferSize)
	{
		if( stream == null )
		{
			throw new ArgumentNullException("stream");
		}
		if( stream is ArchiveWriter )
		{
			throw new ArgumentException("ExtractArchive can not be rescroped");
		}

		return new SceneRequest(new ArchiveWriter(stream, bufferSize));
	}
	#endregion

	/// <summary>
	/// When set, existing destination files are reported and skipped on extraction.
	/// </summary>
	public void SetOverwrite(bool overwrite)
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		this.overwriteOnExtract = overwrite;
	}

	/// <summary>
	/// Gets whether line endings of text files are converted.
	/// </summary>
	public bool IsTextMode()
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		return convertLineEndings;
	}

	/// <summary>
	/// Sets whether line endings of text files are converted.
	/// </summary>
	public void SetTextMode(bool convert)
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		this.convertLineEndings = convert;
	}

	/// <summary>
	/// Sets whether line endings of text files are converted.
	/// </summary>
	public void SetLineEndingConversion(bool convert)
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		this.convertLineEndings = convert;
	}

	/// <summary>
	/// Gets the prefix put in front of added entry names.
	/// </summary>
	public string GetAddPrefix()
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		return addPrefix;
	}

	/// <summary>
	/// Sets the prefix put in front of added entry names.
	/// </summary>
	public void SetAddPrefix(string prefix)
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		this.addPrefix = prefix;
	}

	/// <summary>
	/// Gets the prefix removed from added entry names.
	/// </summary>
	public string GetStripPrefix()
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		return stripPrefix;
	}

	/// <summary>
	/// Sets the prefix removed from added entry names.
	/// </summary>
	public void SetStripPrefix(string prefix)
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		this.stripPrefix = prefix;
	}

	/// <summary>
	/// Sets metadata that replaces the metadata of added entries.
	/// </summary>
	public void SetEntryMetadata(int userId, string userName, int groupId, string groupName)
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		this.userId = userId;
		this.userName = userName;
		this.groupId = groupId;
		this.groupName = groupName;
		this.metadataOverride = true;
	}

	/// <summary>
	/// Gets whether added entries get the metadata set by <see cref="SetEntryMetadata"/>.
	/// </summary>
	public bool HasMetadataOverride()
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		return metadataOverride;
	}

	/// <summary>
	/// Sets whether added entries get the metadata set by <see cref="SetEntryMetadata"/>.
	/// </summary>
	public void SetMetadataOverride(bool value)
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		this.metadataOverride = value;
	}

	public int GetUserId()
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		return userId;
	}

	public string GetUserName()
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		return userName;
	}

	public int GetGroupId()
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		return groupId;
	}

	public string GetGroupName()
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		return groupName;
	}

	/// <summary>
	/// Gets the buffer size of the underlying archive stream.
	/// </summary>
	public int GetBufferSize()
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		if( reader != null )
		{
			return reader.GetBufferSize();
		}
		if( writer != null )
		{
			return writer.GetBufferSize();
		}
		// Only reached by an instance from the protected parameterless constructor, which has
		// neither stream.
		return 10240;
	}

	/// <summary>
	/// Sets whether closing the archive also closes the stream beneath it.
	/// </summary>
	public void SetStreamOwner(bool streamOwner)
	{
		if( reader != null )
		{
			reader.SetStreamOwner(streamOwner);
			return;
		}
		writer.SetStreamOwner(streamOwner);
	}

	/// <summary>
	/// Closes the archive.
	/// </summary>
	public void CloseArchive()
	{
		Close();
	}

	#region ExtractEntries
	/// <summary>
	/// Reads all entries and reports each of them to the handlers.
	/// </summary>
	public void ExtractEntries()
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		for(; ; )
		{
			// GetNextEntry returns null after the last entry, which ends the loop.
			ArchiveEntry entry = reader.GetNextEntry();
			if( entry == null )
			{
				return;
			}

			OnEntryProcessed(entry, null);
		}
	}

	/// <summary>
	/// Extracts all entries to the destination path.
	/// </summary>
	public void ExtractAll(string destinationPath)
	{
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}
		for(; ; )
		{
			ArchiveEntry entry = reader.GetNextEntry();
			if( entry == null )
			{
				return;
			}

			ExtractEntry(destinationPath, entry);
		}
	}

	void ExtractEntry(string destinationPath, ArchiveEntry entry)
	{
		OnEntryProcessed(entry, null);

		string filename = entry.GetName();
		// Rooted names are made relative before combining, e.g. "C:\a\b.txt" becomes "a\b.txt" and
		// "/a/b.txt" becomes "a/b.txt". Path.Combine would otherwise return the rooted name
		// unchanged.
		if( Path.IsPathRooted(filename) )
		{
			filename = filename.Substring(Path.GetPathRoot(filename).Length);
		}
		filename = filename.Replace('/', Path.DirectorySeparatorChar);

		string path = Path.Combine(destinationPath, filename);
		// Checked after normalising, so names such as "../x" that resolve outside the destination
		// are reported and not written.
		if( !IsInsideDirectory(destinationPath, path) )
		{
			OnEntryProcessed(entry, "Entry lies outside the destination and was skipped");
			return;
		}
		// Directory entries only create the directory; they carry no data.
		if( entry.IsDirectory() )
		{
			CreateDirectory(path);
			return;
		}

		string dirName = Path.GetDirectoryName(path);
		CreateDirectory(dirName);

		bool overwrite = true;

		FileInfo file = new FileInfo(path);
		// An existing file is kept when overwriteOnExtract is set or when it is read-only. Both
		// cases are reported through the handlers.
		if( file.Exists )
		{
			if( this.overwriteOnExtract )
			{
				OnEntryProcessed(entry, "File exists and was skipped");
				overwrite = false;
			}
			else if( (file.Attributes & FileAttributes.ReadOnly) != 0 )
			{
				OnEntryProcessed(entry, "File is read-only");
				overwrite = false;
			}
		}
		if( overwrite )
		{
			bool unixStyleEndings = false;
			Stream stream = File.Create(path);
			StreamWriter streamWriter = null;
			bool firstRead = true;

			byte[] buffer = new byte[1024 * 32]; // 32K
			for(; ; )
			{
				int bytesRead = reader.Read(buffer, 0, buffer.Length);
				if( bytesRead <= 0 )
				{
					break;
				}
				if( firstRead )
				{
					firstRead = false;
					if( convertLineEndings && !IsBinaryBuffer(buffer, bytesRead) )
					{
						unixStyleEndings = true;
						streamWriter = new StreamWriter(stream);
					}
				}

				if( unixStyleEndings )
				{
					// Each LF-terminated run is written with WriteLine, so its line ending becomes
					// Environment.NewLine.
					int lastlf = 0;
					for( int i = 0; i < bytesRead; i++ )
					{
						if( buffer[i] == '\n' )
						{
							string text = System.Text.Encoding.ASCII.GetString(buffer, lastlf, i - lastlf);
							streamWriter.WriteLine(text);
							lastlf = i + 1;
						}
					}
					if( lastlf < bytesRead )
					{
						streamWriter.Write(System.Text.Encoding.ASCII.GetString(buffer, lastlf, bytesRead - lastlf));
					}
				}
				else
				{
					stream.Write(buffer, 0, bytesRead);
				}
			}

			// Closing the StreamWriter also closes the file stream beneath it.
			if( unixStyleEndings )
			{
				streamWriter.Close();
				return;
			}
			stream.Close();
		}
	}
	#endregion

	#region Add
	/// <summary>
	/// Adds an entry to the archive.
	/// </summary>
	/// <param name="entry">The entry to be added.</param>
	/// <param name="recursive">When true, the entries of a directory are added too.</param>
	public void Add(ArchiveEntry entry, bool recursive)
	{
		if( entry == null )
		{
			throw new ArgumentNullException("zipEntry");
		}
		if( closed )
		{
			throw new ObjectDisposedException("ZipExtractor");
		}

		try
		{
			if( recursive )
			{
				// Begin and End are paired through finally so End runs even when AddEntry throws.
				// Both happen only for recursive adds.
				TarHeaderDefaults.Begin(entry.GetUserId(), entry.GetUserName(), entry.GetGroupId(), entry.GetGroupName());
			}
			AddEntry(entry, recursive);
		}
		finally
		{
			if( recursive )
			{
				TarHeaderDefaults.End();
			}
		}
	}

	void AddEntry(ArchiveEntry entry, bool recursive)
	{
		string tempPath = null;
		string sourcePath = entry.GetSourcePath();
		ArchiveEntry target = (ArchiveEntry)entry.Clone();
		// With metadataOverride set, the values from SetEntryMetadata replace those on the entry
		// written to the archive.
		if( metadataOverride )
		{
			target.SetGroupId(groupId);
			target.SetGroupName(groupName);
			target.SetUserId(userId);
			target.SetUserName(userName);
		}

		OnEntryProcessed(target, null);

		// Text files are rewritten to a temporary file with LF-only endings in ASCII, which turns
		// non-ASCII characters into '?'. Example: "ab\r\ncd\r\n" (8 bytes) becomes "ab\ncd\n" (6
		// bytes), so the size is taken from the temporary file.
		if( convertLineEndings && !target.IsDirectory() && !IsBinaryContents(sourcePath) )
		{
			tempPath = Path.GetTempFileName();
			using( StreamReader textReader = File.OpenText(sourcePath) )
			{
				using( Stream output = File.Create(tempPath) )
				{
					for(; ; )
					{
						string line = textReader.ReadLine();
						if( line == null )
						{
							break;
						}
						byte[] bytes = System.Text.Encoding.ASCII.GetBytes(line);
						output.Write(bytes, 0, bytes.Length);
						output.WriteByte((byte)'\n');
					}
					output.Flush();
				}
			}
			target.SetSize(new FileInfo(tempPath).Length);
			sourcePath = tempPath;
		}

		string name = null;
		// Example: stripPrefix "assets" turns "assets/img/a.png" into "img/a.png"; the +1 drops
		// the separator after the prefix. With addPrefix "pack" the result is "pack/img/a.png".
		// With neither prefix the name is unchanged.
		if( stripPrefix != null && target.GetName().StartsWith(stripPrefix) )
		{
			name = target.GetName().Substring(stripPrefix.Length + 1);
		}
		if( addPrefix != null )
		{
			name = ((name == null) ? addPrefix + "/" + target.GetName() : addPrefix + "/" + name);
		}
		if( name != null )
		{
			target.SetName(name);
		}

		// The entry header is written before any data. For a directory with recursive set, its
		// child entries follow it.
		writer.PutNextEntry(target);
		if( target.IsDirectory() )
		{
			if( recursive )
			{
				ArchiveEntry[] entries = target.GetEntries();
				for( int i = 0; i < entries.Length; i++ )
				{
					AddEntry(entries[i], recursive);
				}
			}
			return;
		}

		using( Stream input = File.OpenRead(sourcePath) )
		{
			byte[] buffer = new byte[1024 * 32]; // 32K
			for(; ; )
			{
				int bytesRead = input.Read(buffer, 0, buffer.Length);
				if( bytesRead <= 0 )
				{
					break;
				}
				writer.Write(buffer, 0, bytesRead);
			}
		}
		if( tempPath != null && tempPath.Length > 0 )
		{
			File.Delete(tempPath);
		}
		writer.CloseEntry();
	}
	#endregion

	#region Dispose
	/// <summary>
	/// Closes this instance and its archive stream.
	/// </summary>
	public void Dispose()
	{
		ReleaseResources(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Flushes and closes the archive streams.
	/// </summary>
	protected void ReleaseResources(bool disposing)
	{
		// closed is set first, so repeated Close, Dispose or the finalizer do nothing after the
		// first call.
		if( !closed )
		{
			closed = true;
			// From the finalizer disposing is false and the streams are not touched, since they
			// may already have been finalized. The writer is flushed before it is closed.
			if( disposing )
			{
				if( writer != null )
				{
					writer.Flush();
					writer.Close();
				}
				if( reader != null )
				{
					reader.Close();
				}
			}
		}
	}

	/// <summary>
	/// Closes this instance and its archive stream.
	/// </summary>
	public void Close()
	{
		ReleaseResources(true);
	}

	~SceneRequest()
	{
		ReleaseResources(false);
	}
	#endregion

	#region utilities
	static bool IsInsideDirectory(string baseDirectory, string path)
	{
		string separator = Path.DirectorySeparatorChar.ToString();
		// An empty base means the current directory. The separator is appended so that "C:\out"
		// does not also accept "C:\outside\x". Example: base "C:\out" and entry "..\x.txt" give
		// "C:\x.txt", which is outside. The second test accepts the destination itself. Case is
		// ignored.
		string root = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
		if( !root.EndsWith(separator) )
		{
			root += separator;
		}
		string full = Path.GetFullPath(path);
		return full.StartsWith(root, StringComparison.OrdinalIgnoreCase)
			|| string.Equals(full + separator, root, StringComparison.OrdinalIgnoreCase);
	}

	static void CreateDirectory(string directory)
	{
		// Existing directories are left alone. Failures are rethrown as TarException with the
		// path in the message.
		if( !Directory.Exists(directory) )
		{
			try
			{
				Directory.CreateDirectory(directory);
			}
			catch( Exception e )
			{
				throw new TarException("Cannot create directory '" + directory + "': " + e.Message, e);
			}
		}
	}

	/// <summary>
	/// Checks the first 4096 bytes of a file for control bytes that do not occur in text.
	/// </summary>
	/// <param name="checkFilename">The file to be checked.</param>
	static bool IsBinaryContents(string checkFilename)
	{
		using( FileStream stream = File.OpenRead(checkFilename) )
		{
			// At most the first 4096 bytes are read; an empty file counts as text.
			int length = Math.Min(4096, (int)stream.Length);
			byte[] buffer = new byte[length];

			int readBytes = stream.Read(buffer, 0, length);
			return IsBinaryBuffer(buffer, readBytes);
		}
	}

	/// <summary>
	/// Checks the first count bytes of a buffer, at most 4096, for control bytes that do not occur in
	/// text.
	/// </summary>
	static bool IsBinaryBuffer(byte[] buffer, int count)
	{
		int length = Math.Min(4096, count);
		for( int i = 0; i < length; i++ )
		{
			byte b = buffer[i];
			// Bytes 0–7, 14–31 and 255 mark the data as binary. Backspace (8), tab, LF, VT, FF
			// and CR (9–13) are allowed in text.
			if( b < 8 || (b > 13 && b < 32) || b == 255 )
			{
				return true;
			}
		}
		return false;
	}
	#endregion
}
