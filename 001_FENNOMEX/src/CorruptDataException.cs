// Thrown for data that breaks the zip or deflate format, and base of the archive exceptions:
// SharpZipLib's SharpZipBaseException.
global using CorruptDataException = ICSharpCode.SharpZipLib.SharpZipBaseException;
