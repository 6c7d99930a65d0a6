/// <summary>
/// The start: creates the game and runs it until it exits.
/// </summary>
public static class Program
{
	public static void Main()
	{
		using (MainGame game = new MainGame())
		{
			game.Run();
		}
	}
}
