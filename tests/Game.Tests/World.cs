using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One process-wide world for the tests: the server stand-in in-process on a free loopback port,
/// reached through HTTP_PROXY as the player reaches it, a fresh persistent data folder, and the
/// project's scenes registered.
/// </summary>
public static class World
{
  static readonly object gate = new object();
  static bool booted;

  /// <summary>The server stand-in's state (FailNext).</summary>
  public static ApiServer.Store Server { get; private set; }

  public static void Boot()
  {
    lock (gate)
    {
      if (booted)
      {
        return;
      }
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      Server = ApiServer.Server.State(ApiServer.Server.Start(port));
      Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
      string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(data);
      Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
      Startup.Register();
      booted = true;
    }
  }

  /// <summary>A new registered user, with the world reset, from a scene that sends nothing.</summary>
  public static void NewUser(string nickname)
  {
    Boot();
    App.Model.Session.Clear();
    UnityEngine.Player.Start("Agreement");
    bool done = false;
    App.Data.NorridorApi.Instance.Register(r => done = r.Success, "", nickname, false);
    Assert.True(UnityEngine.Player.WaitUntil(() => done, 15));
  }
}
