// Stand-in for the game's API server: command-line start. Usage: ApiServer [PORT] (default 5080);
// binds 127.0.0.1 and runs until killed. Point clients at it with HTTP_PROXY=http://127.0.0.1:PORT.
namespace ApiServer;

public static class Program
{
    public static void Main(string[] args)
    {
        var app = Server.Start(args.Length > 0 ? int.Parse(args[0]) : 5080, out int port);
        Console.WriteLine($"API server stand-in listening on http://127.0.0.1:{port} (HTTP_PROXY=http://127.0.0.1:{port})");
        app.WaitForShutdown();
    }
}
