using System;
using ICSharpCode.SharpZipLib.Tar;

/// <summary>
/// One entry of a tar archive: a SharpZipLib TarEntry with the names SceneRequest uses. Make one
/// for a file or directory on disk with new ArchiveEntry(TarEntry.CreateEntryFromFile(path)).
/// </summary>
public sealed class ArchiveEntry : ICloneable
{
	internal readonly TarEntry entry;

	public ArchiveEntry(TarEntry entry)
	{
		this.entry = entry;
	}

	public object Clone()
	{
		return new ArchiveEntry((TarEntry)entry.Clone());
	}

	public string GetName()
	{
		return entry.Name;
	}

	public void SetName(string name)
	{
		entry.Name = name;
	}

	public bool IsDirectory()
	{
		return entry.IsDirectory;
	}

	/// <summary>
	/// The file on disk the entry was made from, or null for an entry read from an archive.
	/// </summary>
	public string GetSourcePath()
	{
		return entry.File;
	}

	/// <summary>
	/// The entries of the files and directories in this directory entry's folder. While
	/// TarHeaderDefaults is running they take its user and group.
	/// </summary>
	public ArchiveEntry[] GetEntries()
	{
		TarEntry[] found = entry.GetDirectoryEntries();
		ArchiveEntry[] entries = new ArchiveEntry[found.Length];
		for( int i = 0; i < found.Length; i++ )
		{
			TarHeaderDefaults.Apply(found[i]);
			entries[i] = new ArchiveEntry(found[i]);
		}
		return entries;
	}

	public void SetSize(long size)
	{
		entry.Size = size;
	}

	/// <summary>
	/// The user id.
	/// </summary>
	public int GetUserId()
	{
		return entry.UserId;
	}

	/// <summary>
	/// Sets the user id.
	/// </summary>
	public void SetUserId(int userId)
	{
		entry.UserId = userId;
	}

	/// <summary>
	/// The user name.
	/// </summary>
	public string GetUserName()
	{
		return entry.UserName;
	}

	/// <summary>
	/// Sets the user name.
	/// </summary>
	public void SetUserName(string userName)
	{
		entry.UserName = userName;
	}

	/// <summary>
	/// The group id.
	/// </summary>
	public int GetGroupId()
	{
		return entry.GroupId;
	}

	public void SetGroupId(int groupId)
	{
		entry.GroupId = groupId;
	}

	/// <summary>
	/// The group name.
	/// </summary>
	public string GetGroupName()
	{
		return entry.GroupName;
	}

	public void SetGroupName(string groupName)
	{
		entry.GroupName = groupName;
	}
}
