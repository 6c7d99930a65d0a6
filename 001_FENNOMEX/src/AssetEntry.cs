// One entry of the content archive (AssetArchive): SharpZipLib's ZipEntry.
global using AssetEntry = ICSharpCode.SharpZipLib.Zip.ZipEntry;
