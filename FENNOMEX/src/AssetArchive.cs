using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// The content archive: a zip file of XNB entries named "&lt;root&gt;/&lt;asset&gt;.xnb", read through
/// SharpZipLib's ZipFile.
/// </summary>
public sealed class AssetArchive : ZipFile
{
	public AssetArchive(String path)
		: base(path)
	{
	}

	/// <summary>
	/// Finds an entry by name, ignoring case, or returns null. Zip names use '/', so a name that is
	/// not found as given is looked up again with '\\' turned into '/' and empty and "." parts
	/// dropped ("Content\\.//img//Bar.xnb" finds "Content/img/Bar.xnb").
	/// </summary>
	public ZipEntry FindEntry(String name)
	{
		ZipEntry entry = GetEntry(name);

		if(entry == null)
			entry = GetEntry(String.Join("/", Array.FindAll(name.Split('/', '\\'), part => part.Length > 0 && part != ".")));

		return entry;
	}

	/// <summary>
	/// Opens the data of an entry, read whole into memory so that the reader may seek (MonoGame's
	/// LZX decoder does).
	/// </summary>
	public Stream OpenEntry(ZipEntry entry)
	{
		MemoryStream data = new MemoryStream();

		using(Stream input = GetInputStream(entry))
			input.CopyTo(data);

		data.Position = 0;
		return data;
	}

	/// <summary>
	/// The path of the archive file.
	/// </summary>
	public String GetFilePath()
	{
		return Name;
	}
}
