using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Turns file and directory paths into zip entry names through SharpZipLib's ZipNameTransform: the
/// prefix set by SetTrimPrefix is trimmed (ignoring case), '\\' becomes '/', the root, outer '/'
/// and doubled '/' are dropped, and characters invalid in entry names become '_' (ZipNameTransform
/// holds the same tables as the static constructor builds).
/// </summary>
public sealed partial class FileNameValidator
{
    /// <summary>
    /// Sets the prefix trimmed from the front of each path.
    /// </summary>
    public void SetTrimPrefix(string prefix)
    {
        value = prefix;
    }

    /// <summary>
    /// The entry name for a file path.
    /// </summary>
    public string Translate(string name)
    {
        return new ZipNameTransform(value).TransformFile(name);
    }

    /// <summary>
    /// The entry name for a directory path, ending in '/'.
    /// </summary>
    public string TranslateKey(string name)
    {
        return new ZipNameTransform(value).TransformDirectory(name);
    }
}
