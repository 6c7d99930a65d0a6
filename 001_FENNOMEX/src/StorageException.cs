// Thrown when an archive file cannot be read or stored: SharpZipLib's ZipException.
global using StorageException = ICSharpCode.SharpZipLib.Zip.ZipException;
