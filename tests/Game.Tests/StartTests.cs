/*
 * Checks that the start scene, with the integrity check failing, shows the cracked-app notice,
 * blocks StartButton, stays on its scene and requests quit once OK is clicked.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
  [Fact]
  public void NewsStopsAtTheIntegrityCheckAndQuitsOnOk()
  {
    World.Boot();
    Player.Start(BaseConfig.StartSceneName);
    Assert.True(Player.WaitUntil(() => Player.Screen().Contains(Localization.Get("aplication_cracked").Replace("\n", " / ")), 5));
    Assert.False(Player.Click("StartButton"));
    Player.Wait(0.2f);
    Assert.Equal(BaseConfig.StartSceneName, Application.loadedLevelName);
    Assert.True(Player.Click("OK"));
    Assert.True(Player.WaitUntil(() => Player.QuitRequested, 5));
  }
}
