using ICSharpCode.SharpZipLib.Tar;

/// <summary>
/// While a directory is added recursively (from Begin to End), the entries found beneath it take
/// its user and group, as TarHeader's value defaults do in SharpZipLib's TarArchive.
/// </summary>
public static class TarHeaderDefaults
{
	static bool running;
	static int userId;
	static string userName;
	static int groupId;
	static string groupName;

	public static void Begin(int userId, string userName, int groupId, string groupName)
	{
		TarHeaderDefaults.userId = userId;
		TarHeaderDefaults.userName = userName;
		TarHeaderDefaults.groupId = groupId;
		TarHeaderDefaults.groupName = groupName;
		running = true;
	}

	public static void End()
	{
		running = false;
	}

	internal static void Apply(TarEntry entry)
	{
		if( running )
		{
			entry.SetIds(userId, groupId);
			entry.SetNames(userName, groupName);
		}
	}
}
