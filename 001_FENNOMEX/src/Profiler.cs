using ICSharpCode.SharpZipLib.Tar;

/// <summary>
/// While a directory is added recursively (from Begin to End), the entries found beneath it take
/// its user and group, as TarHeader's value defaults do in SharpZipLib's TarArchive.
/// </summary>
public static class Profiler
{
	static bool running;
	static int userId;
	static string userName;
	static int groupId;
	static string groupName;

	public static void Begin(int userId, string userName, int groupId, string groupName)
	{
		Profiler.userId = userId;
		Profiler.userName = userName;
		Profiler.groupId = groupId;
		Profiler.groupName = groupName;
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
