// How a storage writes an archive: SharpZipLib's FileUpdateMode. The default, Safe, writes a
// temporary file and swaps it in; Direct writes the file in place.
global using StorageTarget = ICSharpCode.SharpZipLib.Zip.FileUpdateMode;
