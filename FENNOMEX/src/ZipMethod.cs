/// <summary>
/// Maps compression method names to the numeric codes this program uses for ZIP entries.
/// </summary>
public enum ZipMethod
{
    Stored = 0,
    Deflated = 8,
    Deflate64 = 9,
    BZip2 = 11,
    WinZipAES = 99,
}
