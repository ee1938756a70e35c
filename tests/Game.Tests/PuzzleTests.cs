/*
 * Plays the puzzle in the PazzleMain scene. Begin fixes GamePlay.Seed and creates a user, then
 * Enter fills GameDataTransfer as the stage select does and waits for the Playing state. Tests
 * click squares named "Board/row_col". LineSwap finds a move that makes a line by trying swaps on
 * the live board and undoing each one. The tests check each stage's goal text, the cherry and star
 * fruit spent at start, clearing stage 1 by lines, the swap back on a non-match, ice breaking, the
 * timer, and the continue box with miracle fruits and its shop. They also cover quitting to stage
 * select and the debug jump to the result.
 */
using System.Linq;
using App.Data;
using App.Model;
using Gram;
using UnityEngine;
using Xunit;

/// <summary>
/// The puzzle (GamePlay) in the PazzleMain scene against the server stand-in.
/// </summary>
public class PuzzleTests
{
  static GamePlay Play()
  {
    GameObject go = Player.Find("GamePlay");
    // Returns null until the scene has created its GamePlay object.
    return go == null ? null : go.GetComponent<GamePlay>();
  }

  // A new user (5 cherries, 1 star fruit, 1 miracle fruit), registered from a scene that sends nothing.
  static GamePlay Begin(int starFruits = 0)
  {
    // A fixed seed gives the same board on every run, so the line and ice searches repeat exactly.
    GamePlay.Seed = 3;
    World.NewUser("puzzler");
    return Enter(starFruits);
  }

  // Opens PazzleMain on stage 1 of character 1's game, as ItemStageSelect does.
  static GamePlay Enter(int starFruits = 0)
  {
    GameDataTransfer gdt = GameDataTransfer.Instance;
    gdt.selectedSoft = new PCSoft { pc_soft_id = 1 };
    gdt.selectedCharacter = new Character { character_id = 1 };
    gdt.playGame = new Game { game_id = 101, stage_id = 1 };
    // Star fruits spent at start set the score coefficient: 1 gives 1.5.
    gdt.starFruits = starFruits;
    gdt.TransferScene("PazzleMain");
    Assert.True(Player.WaitUntil(() => Play() != null && Play().state == GameState.Playing, 15));
    return Play();
  }

  static User GetUser()
  {
    User user = null;
    NorridorApi.Instance.GetUser(r => user = (User)r, false, false);
    Assert.True(Player.WaitUntil(() => user != null, 15));
    return user;
  }

  static void Swap(int r1, int c1, int r2, int c2)
  {
    Assert.True(Player.Click("Board/" + r1 + "_" + c1));
    Assert.True(Player.Click("Board/" + r2 + "_" + c2));
  }

  // The first swap of neighbours that makes a line (over ice when asked), or null.
  static int[] LineSwap(Board grid, bool onIce)
  {
    // For each square, d = 0 tries the right neighbour and d = 1 the lower one: r = 2, c = 5 gives
    // (2, 6), then (3, 5). Pairs past the edge are skipped, and every trial swap is undone, so the
    // board is left unchanged.
    for (int r = 0; r < Board.Size; r++)
    {
      for (int c = 0; c < Board.Size; c++)
      {
        for (int d = 0; d < 2; d++)
        {
          int r2 = r + d, c2 = c + 1 - d;
          if (r2 == Board.Size || c2 == Board.Size)
          {
            continue;
          }
          grid.Swap(r, c, r2, c2);
          bool[,] lines = grid.FindLines();
          grid.Swap(r, c, r2, c2);
          // Flattened index i maps to row i / Size and column i % Size; a swap counts as over ice
          // when any square in a found line is a block.
          bool ice = Enumerable.Range(0, Board.Size * Board.Size)
            .Any(i => lines[i / Board.Size, i % Board.Size] && grid.squares[i / Board.Size, i % Board.Size] == SquareType.block);
          if (Board.Any(lines) && (!onIce || ice))
          {
            return new[] { r, c, r2, c2 };
          }
        }
      }
    }
    return null;
  }

  // Plays a swap that makes a line, over ice when there is one.
  internal static void SwapLine(GamePlay play, bool onIce = true)
  {
    // Tries a swap over ice first and falls back to any line; null from both fails the assert.
    int[] s = (onIce ? LineSwap(play.grid, true) : null) ?? LineSwap(play.grid, false);
    Assert.NotNull(s);
    Swap(s[0], s[1], s[2], s[3]);
  }

  static bool SceneIs(string name)
  {
    return Player.WaitUntil(() => Application.loadedLevelName == name, 15);
  }

  [Theory]
  [InlineData(1, "8手以内に氷を3個壊せ！")]
  [InlineData(2, "500点を目指せ！")]
  [InlineData(3, "15手以内に600点を獲得せよ！")]
  [InlineData(4, "氷を4個壊しちゃおう！")]
  [InlineData(5, "20手以内に氷を4個壊し800点を獲得せよ！")]
  [InlineData(6, "90秒以内に氷を4個壊せ！")]
  [InlineData(7, "120秒以内に800点を獲得せよ！")]
  [InlineData(8, "氷を6個壊し1200点を目指せ！")]
  [InlineData(10, "180秒以内に氷を8個壊し1500点を獲得せよ！")]
  public void RequirementTextFitsModeAndGoals(int stageId, string text)
  {
    World.Boot();
    // World.Boot loads the stage data the text is built from: move or time limit, ice count and
    // target score.
    Assert.Equal(text, GamePlay.GetRequirementText(stageId));
  }

  [Fact]
  public void PlayStartTakesCherryAndStarFruitAndStageOneClearsByPlaying()
  {
    GamePlay play = Begin(1);
    User user = GetUser();
    // Starting with one star fruit spends one cherry (5 to 4) and the star fruit (1 to 0).
    Assert.Equal(4, user.cherry);
    Assert.Equal(0, user.star_fruits);
    Assert.Equal(1.5f, play.coefficient);
    string screen = Player.Screen();
    Assert.Contains("Goal: 8手以内に氷を3個壊せ！", screen);
    Assert.Contains("Limit: 残り8手", screen);
    Assert.Contains("Progress: 氷 0/3", screen);
    // The item's letter is the character of "GVRPB" at its enum value.
    Assert.Contains("3_3: " + "GVRPB"[(int)play.grid.items[3, 3]] + "* | [button] enabled", screen);

    // Stage 1 clears after 3 ice within 8 moves, so the loop ends by a clear unless the moves run
    // out.
    while (play.state == GameState.Playing)
    {
      SwapLine(play);
    }
    Assert.Equal(GameState.GameClear, play.state);
    int score = play.Score;
    Assert.True(score > 0 && score % 15 == 0);
    Assert.True(SceneIs("GameResult"));
    Assert.True(GameResultDataTransfer.Instance.clear_flag);
    Assert.Equal(score, GameResultDataTransfer.Instance.score);
  }

  [Fact]
  public void NonMatchingSwapSwapsBackAndLinesBreakIce()
  {
    GamePlay play = Begin();
    Board grid = play.grid;
    bool swappedBack = false;
    // Finds the first horizontal pair that differs and makes no line. The first click shows a
    // selection "(" and the second swaps, then swaps back: the item, the 8 moves and the score of
    // 0 are unchanged. Setting r to Size ends the outer loop as well.
    for (int r = 0; r < Board.Size; r++)
    {
      for (int c = 0; c + 1 < Board.Size; c++)
      {
        grid.Swap(r, c, r, c + 1);
        bool line = Board.Any(grid.FindLines());
        grid.Swap(r, c, r, c + 1);
        if (line || grid.items[r, c] == grid.items[r, c + 1])
        {
          continue;
        }
        ItemType a = grid.items[r, c];
        Assert.True(Player.Click("Board/" + r + "_" + c));
        Assert.Contains(r + "_" + c + ": (", Player.Screen());
        Assert.True(Player.Click("Board/" + r + "_" + (c + 1)));
        Assert.Equal(a, grid.items[r, c]);
        Assert.Equal(8, play.movesLeft);
        Assert.Equal(0, play.Score);
        Assert.DoesNotContain(": (", Player.Screen());
        swappedBack = true;
        r = Board.Size;
        break;
      }
    }
    Assert.True(swappedBack);

    // The seeded board has an ice line; one move leaves 7, and the ice count drops by the number
    // broken.
    Assert.NotNull(LineSwap(grid, true));
    SwapLine(play);
    Assert.Equal(7, play.movesLeft);
    Assert.True(play.iceBroken > 0);
    Assert.Equal(3 - play.iceBroken, grid.squares.Cast<SquareType>().Count(q => q == SquareType.block));
    Assert.Contains("Progress: 氷 " + play.iceBroken + "/3", Player.Screen());

    // Seconds run down in Update.
    play.StartLevel(6, 1f);
    play.secondsLeft = 0.2f;
    Player.Wait(0.4f);
    Assert.Equal(GameState.GameOver, play.state);
    Assert.True(Player.WaitUntil(() => Player.Find("ContinueBox") != null, 15));
  }

  [Fact]
  public void OutOfMovesOpensContinueBoxThenRetireShowsResult()
  {
    GamePlay play = Begin();
    // Stage 3 limits moves; with 1 left, one line swap ends the game and opens the continue box.
    play.StartLevel(3, 1f);
    play.movesLeft = 1;
    SwapLine(play, false);
    Assert.Equal(GameState.GameOver, play.state);
    Assert.True(Player.WaitUntil(() => Player.Find("ContinueBox") != null, 15));
    Assert.Contains("MiracleFruits: 001", Player.Screen());

    // Continuing spends the only miracle fruit and gives 5 moves.
    Assert.True(Player.Click("ContinueBox/Continue"));
    Assert.True(Player.WaitUntil(() => play.state == GameState.Playing, 15));
    Assert.Equal(5, play.movesLeft);
    Assert.Null(Player.Find("ContinueBox"));
    Assert.Contains("Limit: 残り5手", Player.Screen());

    play.movesLeft = 1;
    SwapLine(play, false);
    Assert.True(Player.WaitUntil(() => Player.Find("ContinueBox") != null, 15));
    Assert.Contains("MiracleFruits: 000", Player.Screen());
    // With no miracle fruit left, Continue shows a message box and the game stays over.
    Assert.True(Player.Click("ContinueBox/Continue"));
    Assert.Contains(Localization.Get("miracle_fruits_is_nothing"), Player.Screen());
    Assert.True(Player.Click("MessageBox/OK"));
    Assert.Equal(GameState.GameOver, play.state);

    // The shop popup's first item gives a miracle fruit, back to 1, and closes the popup.
    Assert.True(Player.Click("ContinueBox/Shop"));
    Assert.True(Player.WaitUntil(() => Player.Find("ShopPopup/Grid/ShopItem(Clone)/Buy") != null, 15));
    Assert.True(Player.Click("ShopPopup/Grid/ShopItem(Clone)/Buy"));
    Assert.True(Player.WaitUntil(() => Player.Screen().Contains("MiracleFruits: 001"), 15));
    Assert.Null(Player.Find("ShopPopup"));

    // Retiring goes to the result with no clear.
    Assert.True(Player.Click("ContinueBox/Retire"));
    Assert.True(SceneIs("GameResult"));
    Assert.False(GameResultDataTransfer.Instance.clear_flag);
  }

  [Fact]
  public void QuitReturnsToStageSelectAndDebugGoesToResult()
  {
    Begin();
    // Quit goes back to ItemStageSelect, which shows the stage 1 condition.
    Assert.True(Player.Click("QuitButton"));
    Assert.True(SceneIs("ItemStageSelect"));
    Assert.True(Player.WaitUntil(() => Player.Screen().Contains("Condition: 8手以内に氷を3個壊せ！"), 15));

    Enter();
    // The debug button jumps to the result as a clear with score 100.
    Assert.True(Player.Click("DebugButton"));
    Assert.True(SceneIs("GameResult"));
    Assert.True(GameResultDataTransfer.Instance.clear_flag);
    Assert.Equal(100, GameResultDataTransfer.Instance.score);
  }
}
