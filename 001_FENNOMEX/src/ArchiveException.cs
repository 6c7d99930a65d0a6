// Thrown when a tar archive cannot be extracted or written: SharpZipLib's TarException.
global using ArchiveException = ICSharpCode.SharpZipLib.Tar.TarException;
