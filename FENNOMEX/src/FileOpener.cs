using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Opens asset streams directly from files.
/// </summary>
public sealed class FileOpener : IStreamOpener
{
    #region constructor
    public FileOpener()
    {
    }
    #endregion

    #region Open input stream function
    /// <summary>
    /// Provides an input stream to read an asset.
    /// </summary>
    /// <param name="content">Asset being read</param>
    /// <param name="path">Physical path to the data</param>
    /// <returns>The opened stream, or null when no path is given.</returns>
    public Stream OpenStreamFor(ZipEntry content, string path)
    {
        Stream result = null;

        // A null path returns null instead of throwing. FileMode.Open throws when the file does
        // not exist; other readers may share the opened file.
        if((path != null))
        {
            result = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        return result;
    }
    #endregion
}
