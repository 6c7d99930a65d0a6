/*
 * Walks a directory tree. It reports each directory, and each file that passes the file filter,
 * through optional handler fields, and can descend into subdirectories that pass a second filter.
 * Scan resets the shared passCheck flag and then starts the recursive scan. Each handler that runs
 * writes its args' ContinueRunning into that flag, and later steps check it, so a handler can stop
 * the whole walk. Exceptions go to FileError or DirectoryError when one is attached; with no
 * handler attached they are rethrown.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;

/// <summary>
/// Performs file and directory navigation with file discrimination.
/// </summary>
public sealed class DirectoryWalker
{
	public ResultHandler DirectoryEntered;
	public DataHandler FileFound;
	public ItemHandler DirectoryFound;
	public PacketHandler FileError;
	public ValueHandler DirectoryError;
	private IScanFilter fileSearchPredicate;
	/// <summary>
	/// Left null by the one-filter constructors, and then scan descends into every subdirectory.
	/// </summary>
	private IScanFilter dirSearchPredicate;
	/// <summary>
	/// Stop flag for one walk: Scan sets it to true, and it is overwritten by whichever handler ran
	/// last.
	/// </summary>
	private bool passCheck;

	public DirectoryWalker(string s)
	{
		fileSearchPredicate = new PathFilter(s);
	}

	public DirectoryWalker(string s, string s2)
	{
		fileSearchPredicate = new PathFilter(s);
		dirSearchPredicate = new PathFilter(s2);
	}

	public DirectoryWalker(IScanFilter predicate)
	{
		fileSearchPredicate = predicate;
	}

	public DirectoryWalker(IScanFilter fileSearchPredicate, IScanFilter dirSearchPredicate)
	{
		this.fileSearchPredicate = fileSearchPredicate;
		this.dirSearchPredicate = dirSearchPredicate;
	}

	/// <summary>
	/// Returns true whenever a FileError handler is attached, whatever that handler answers. The
	/// handler's ContinueRunning only lands in the passCheck field. A false return makes the caller
	/// rethrow.
	/// </summary>
	private bool invokeFileErrorCallback(string path, Exception e)
	{
		PacketHandler errorCallback = FileError;
		bool passCheck;

		if(passCheck = (errorCallback != null))
		{
			ScanFailureEventArgs exceptionArgs = new ScanFailureEventArgs(path, e);

			errorCallback(this, exceptionArgs);

			this.passCheck = exceptionArgs.ContinueRunning;
		}

		return passCheck;
	}

	private bool invokeDirectoryErrorCallback(string path, Exception e)
	{
		ValueHandler errorCallback = DirectoryError;
		bool passCheck;

		if(passCheck = (errorCallback != null))
		{
			ScanFailureEventArgs exceptionArgs = new ScanFailureEventArgs(path, e);

			DirectoryError(this, exceptionArgs);

			this.passCheck = exceptionArgs.ContinueRunning;
		}

		return passCheck;
	}

	private void invokeFileFoundCallback(string path)
	{
		DataHandler stringCallback = FileFound;

		if(stringCallback != null)
		{
			ScanEventArgs stringArgs = new ScanEventArgs(path);

			stringCallback(this, stringArgs);
			passCheck = stringArgs.ContinueRunning;
		}
	}

	private void invokeDirectoryFoundCallback(string path)
	{
		ItemHandler stringCallback = DirectoryFound;

		if(stringCallback != null)
		{
			ScanEventArgs stringArgs = new ScanEventArgs(path);

			stringCallback(this, stringArgs);
			passCheck = stringArgs.ContinueRunning;
		}
	}

	private void invokeDirectoryEnteredCallback(string path, bool hasFile)
	{
		ResultHandler enteredCallback = DirectoryEntered;

		if(enteredCallback != null)
		{
			DirectoryEventArgs enteredArgs = new DirectoryEventArgs(path, hasFile);

			enteredCallback(this, enteredArgs);
			passCheck = enteredArgs.ContinueRunning;
		}
	}

	public void Scan(string path, bool recursive)
	{
		passCheck = true;
		scan(path, recursive);
	}

	private void scan(string path, bool recursive)
	{
		try
		{
			// Non-matching entries are nulled in place rather than removed, and the loop below
			// skips the nulls. hasFile ends true if at least one file matched.
			string[] files = Directory.GetFiles(path);
			bool hasFile = false;

			for(int ctr = 0; ctr < files.Length; ctr++)
			{
				if(!fileSearchPredicate.IsMatch(files[ctr]))
					files[ctr] = null;
				else
					hasFile = true;
			}

			invokeDirectoryEnteredCallback(path, hasFile);

			if(passCheck)
				if(hasFile)
					foreach(string s in files)
					{
						try
						{
							if(s != null)
							{
								invokeFileFoundCallback(s);

								if(!passCheck)
									break;
							}
						}
						catch(Exception e)
						{
							// An exception from a FileFound handler goes to DirectoryError. If a
							// handler is attached, the loop moves on to the next file.
							if(!invokeDirectoryErrorCallback(s, e))
								throw;
						}
					}
		}
		catch(Exception e)
		{
			if(!invokeFileErrorCallback(path, e))
				throw;
		}

		if(passCheck)
			if(recursive)
				try
				{
					string[] dirs = Directory.GetDirectories(path);

					foreach(string s in dirs)
					{
						// The flag is checked after each subdirectory returns, so a stop from deep
						// in the tree unwinds every level without visiting the remaining siblings.
						if(dirSearchPredicate == null || dirSearchPredicate.IsMatch(s))
						{
							scan(s, true);

							if(!passCheck)
								break;
						}
					}
				}
				catch(Exception e)
				{
					if(!invokeFileErrorCallback(path, e))
						throw;
				}
	}
}
