using System;
using System.IO;
using Microsoft.Xna.Framework.Content;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Overrides ContentManager behavior by providing a resource resolution of our own.
/// </summary>
public sealed class ContentLoader : ContentManager
{
	private AssetArchive file;

	public ContentLoader(IServiceProvider serviceProvider, String path)
		: base(serviceProvider, String.Empty)
	{
		// All content is read from this archive; the base root is empty, so RootDirectory alone
		// forms the archive path.
		file = new AssetArchive(path);
	}

	/// <summary>
	/// Intercepts content loading with RootDirectory and Content
	/// path and remaps the locations of the assets using the resource
	/// database.
	/// </summary>
	/// <param name="assetName"></param>
	/// <returns></returns>
	protected override Stream OpenStream(String assetName)
	{
		// Backslashes are turned into forward slashes and ".xnb" is appended to match archive
		// entry names.
		ZipEntry node = file.FindEntry(RootDirectory + '/' + assetName.Replace('\\', '/') + ".xnb");

		if(node != null)
			return file.OpenEntry(node);
		else
			MainGame.LogMessage("Resource request died on " + assetName);

		// A missing asset yields null, which the base ContentManager reports as a load failure.
		return null;
	}
}
