using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Provides a writeable storage directly on a physical file.
/// </summary>
public sealed class FileStorage : StorageBase
{
    #region fields
    Stream _stream;
    string _filePath;
    string _reopenPath;
    #endregion

    #region constructor
    /// <param name="archive">The archive whose file receives all contents.</param>
    /// <param name="target">The storage target.</param>
    public FileStorage(AssetArchive archive, FileUpdateMode target)
        : base(target)
    {
        // The storage swaps files at this path, so an archive without one is rejected.
        if (archive.GetFilePath() == null)
        {
            throw new ZipException("Archive has no file path.");
        }

        _filePath = archive.GetFilePath();
    }

    public FileStorage(AssetArchive archive)
        : this(archive, default(FileUpdateMode))
    {
    }
    #endregion

    #region stream functions
    /// <summary>
    /// Provides the output stream to write the storage data to a temporary file.
    /// </summary>
    /// <returns>the output stream</returns>
    public override Stream GetOutputStream()
    {
        // The first call uses a system temporary file. Later calls derive a fresh name from the
        // previous temporary path, which MkTemp creates right away. FileShare.None keeps the file
        // exclusive while writing.
        if (_reopenPath != null)
        {
            _reopenPath = MkTemp(_reopenPath, true);
            _stream = File.Open(_reopenPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
        }
        else
        {
            _reopenPath = Path.GetTempFileName();
            _stream = File.Open(_reopenPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
        }
        return _stream;
    }

    /// <summary>
    /// Replaces the file with the written temporary file and opens it for reading.
    /// </summary>
    /// <returns>The <see cref="Stream">input stream</see> to read the storage</returns>
    public override Stream GetStream()
    {
        // GetOutputStream or CreateTempFile must have run first.
        if (_stream == null)
        {
            throw new ZipException("No filesystem data.");
        }

        Stream inputStream = null;
        // The backup name is not created, because File.Move fails when the destination exists.
        string info = MkTemp(_filePath, false);
        bool result = false;
        try
        {
            // Swap order: close the written file, move the original aside, move the temporary file
            // into its place, then delete the backup. If anything fails before the second move,
            // result is still false; the original is restored and the temporary file removed
            // before the exception is rethrown.
            _stream.Close();

            File.Move(_filePath, info);
            File.Move(_reopenPath, _filePath);
            result = true;
            File.Delete(info);

            inputStream = File.Open(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
        catch (Exception)
        {
            inputStream = null;
            if (result == false)
            {
                File.Move(info, _filePath);
                File.Delete(_reopenPath);
            }
            throw;
        }
        return inputStream;
    }

    /// <summary>
    /// Closes the given stream and opens a temporary copy of the file for writing.
    /// </summary>
    /// <param name="stream">The stream to be closed.</param>
    /// <returns>The temporary stream for writing.</returns>
    public override Stream CreateTempFile(Stream stream)
    {
        // The given stream is closed before copying so the file is not held open. Later writes go
        // to the copy until GetStream swaps it in.
        stream.Close();
        _reopenPath = MkTemp(_filePath, true);
        File.Copy(_filePath, _reopenPath, true);

        _stream = new FileStream(_reopenPath, FileMode.Open, FileAccess.ReadWrite);
        return _stream;
    }
    /// <summary>
    /// Returns the stream when it is writable, otherwise closes it and opens the file for writing.
    /// </summary>
    /// <param name="stream">The stream to be checked.</param>
    /// <returns>A writable stream.</returns>
    public override Stream GetStream(Stream stream)
    {
        Stream resultStream;
        // A writable stream is returned unchanged. Otherwise the file itself is opened for read
        // and write, which throws if it does not exist.
        if (stream == null || !stream.CanWrite)
        {
            if (stream != null)
            {
                stream.Close();
            }
            resultStream = new FileStream(_filePath, FileMode.Open, FileAccess.ReadWrite);
        }
        else
        {
            resultStream = stream;
        }
        return resultStream;
    }
    /// <summary>
    /// Closes the open stream.
    /// </summary>
    public override void ReleaseStreamResources()
    {
        if (_stream != null)
        {
            _stream.Close();
        }
    }
    #endregion

    #region utility
    /// <summary>
    /// Finds an unused file name based on the given name.
    /// </summary>
    /// <param name="info">Filename as base.</param>
    /// <param name="canCreateNew">When <c>true</c>, the file is created right away.</param>
    /// <returns>The unused file name.</returns>
    static string MkTemp(string info, bool canCreateNew)
    {
        string result = null;
        if (info == null)
        {
            // Without a base name a system temporary file is used, which already exists as an
            // empty file.
            result = Path.GetTempFileName();
        }
        else
        {
            int inc = 0;
            int sec = DateTime.Now.Second;
            while (result == null)
            {
                inc++;
                // Example: base "data.pak" at second 42 gives "data.pak.42.1.tmp", then
                // "data.pak.42.2.tmp" and so on until a name is free. With canCreateNew the file
                // is created at once to reserve the name; if that fails because the name was taken
                // meanwhile, the second is re-read and the counter continues.
                string candidate = String.Format("{0}.{1}.{2}.tmp", info, sec, inc);
                if (!File.Exists(candidate))
                {
                    if (canCreateNew)
                    {
                        try
                        {
                            using (File.Create(candidate))
                            {
                            }
                            result = candidate;
                        }
                        catch
                        {
                            if (!File.Exists(candidate))
                            {
                                throw;
                            }
                            sec = DateTime.Now.Second;
                        }
                    }
                    else
                    {
                        result = candidate;
                    }
                }
            }
        }
        return result;
    }
    #endregion
}
