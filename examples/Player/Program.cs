// Starts the stand-in player on the project's scenes (the host's part of a Unity build).
public static class Program
{
	public static void Main(string[] args)
	{
		Startup.Register();
		UnityEngine.Player.Run(args);
	}
}
