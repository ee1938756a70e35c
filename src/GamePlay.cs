/*
 * Runs one stage of the match-3 puzzle and draws it as text labels. StartLevel reads the Level,
 * resets the counters, marks the ice, fills a Board and sets state to Playing. Tile clicks then
 * reach OnTileClick, which selects a piece or, on an adjacent second pick, calls TrySwap to clear
 * lines in cascades. Update counts down time-limited stages, every change ends in Refresh, and
 * state gates input, the timer and the buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using App.Controller;
using App.Model;
using Gram;

/// <summary>
/// The match-3 puzzle of PazzleMain: pick two neighbouring pieces to swap them; a swap that makes a
/// line of three or more stays. Reports a clear or an exhausted limit to the GameController.
/// </summary>
public class GamePlay : MonoBehaviour
{
	const int PiecePoints = 10;
	static readonly string[] Letters = { "G", "V", "R", "P", "B" };

	/// <summary>
	/// Fixed seed for the boards (tests); null plays a new board every time.
	/// </summary>
	internal static int? Seed;

	public GameController gameController;
	public Transform board;
	public UILabel scoreLabel;
	public UILabel limitLabel;
	public UILabel goalLabel;
	public UILabel progressLabel;

	/// <summary>
	/// Only Playing lets clicks, the countdown and the buttons work; WaitStart also keeps Update
	/// from reading level before StartLevel has set it.
	/// </summary>
	public GameState state = GameState.WaitStart;

	internal Level level;
	internal Board grid;
	internal int movesLeft;
	internal float secondsLeft;
	internal int iceBroken;

	internal float coefficient = 1.0f;
	int score;
	int selRow = -1;
	int selCol = -1;
	UILabel[,] tileLabels;
	UIButton[,] tileButtons;

	public int Score
	{
		get { return score; }
	}

	/// <summary>
	/// The stage's mission text: the limit first, then the ice count, then the score.
	/// </summary>
	public static string GetRequirementText(int stageId)
	{
		var lv = Level.Get(stageId);
		var args = new List<object>();
		int index;
		// The format index starts at 0 for NoLimit, 3 for MoveLimit and 6 for TimeLimit, and args
		// follow the same order as the text.
		if (lv.mode == GameMode.NoLimit)
		{
			index = 0;
		}
		else
		{
			index = lv.mode == GameMode.MoveLimit ? 3 : 6;
			args.Add(lv.limit);
		}
		if (lv.HasGoal(MissionType.Block))
		{
			args.Add(lv.ice);
		}
		if (lv.HasGoal(MissionType.Score))
		{
			args.Add(lv.score);
		}
		// Both goals add 2; otherwise limited modes put ice at offset 0 and score at 1, and
		// NoLimit the reverse. E.g. MoveLimit with score only: false == false gives index 4, args
		// {limit, score}.
		if (lv.HasGoal(MissionType.Block) && lv.HasGoal(MissionType.Score))
		{
			index += 2;
		}
		else if (lv.HasGoal(MissionType.Block) == (lv.mode == GameMode.NoLimit))
		{
			index += 1;
		}
		return string.Format(GameStage.RequirementTextFormat[index], args.ToArray());
	}

	public void StartLevel(int stageId, float coefficient_)
	{
		level = Level.Get(stageId);
		coefficient = coefficient_;
		score = 0;
		iceBroken = 0;
		movesLeft = level.mode == GameMode.MoveLimit ? level.limit : 0;
		secondsLeft = level.mode == GameMode.TimeLimit ? level.limit : 0;
		selRow = selCol = -1;

		grid = new Board(Seed.HasValue ? new System.Random(Seed.Value) : new System.Random());
		for (int r = 0; r < Board.Size; r++)
		{
			for (int c = 0; c < Board.Size; c++)
			{
				grid.squares[r, c] = SquareType.normal;
			}
		}
		// Each entry is {row, col}; the squares were reset just above, so ice from an earlier
		// stage does not stay.
		foreach (var cell in level.iceCells)
		{
			grid.squares[cell[0], cell[1]] = SquareType.block;
		}
		grid.Fill();

		BuildTiles();
		goalLabel.text = GetRequirementText(stageId);
		state = GameState.Playing;
		Debug.Log("GamePlay: stage " + level.stage + " " + level.mode + " coefficient " + coefficient);
		Refresh();
	}

	/// <summary>
	/// Adds the continue's extra time and moves and lets play go on.
	/// </summary>
	public void Continue(int timePlus, int movePlus)
	{
		// A time-limited stage stops at 0 seconds, so timePlus is all the time the player gets
		// back.
		secondsLeft += timePlus;
		movesLeft += movePlus;
		state = GameState.Playing;
		Refresh();
	}

	void Update()
	{
		if (state != GameState.Playing || level.mode != GameMode.TimeLimit)
		{
			return;
		}
		// The shown seconds are read before and after the tick so Refresh runs once per whole
		// second, e.g. 3.01 to 2.99 turns 4 into 3.
		int shown = SecondsShown();
		secondsLeft -= Time.deltaTime;
		if (secondsLeft <= 0)
		{
			secondsLeft = 0;
			OutOfLimit();
		}
		else if (SecondsShown() != shown)
		{
			Refresh();
		}
	}

	internal void OnTileClick(int row, int col)
	{
		if (state != GameState.Playing)
		{
			return;
		}
		// A first pick, the same tile again or a non-neighbour only change the selection: the same
		// tile clears it, any other moves it there.
		if (selRow < 0 || (selRow == row && selCol == col) || !Board.Adjacent(selRow, selCol, row, col))
		{
			bool same = selRow == row && selCol == col;
			selRow = same ? -1 : row;
			selCol = same ? -1 : col;
			Refresh();
			return;
		}
		int r1 = selRow;
		int c1 = selCol;
		selRow = selCol = -1;
		TrySwap(r1, c1, row, col);
	}

	// Swaps two neighbours; without a line they swap back.
	void TrySwap(int r1, int c1, int r2, int c2)
	{
		grid.Swap(r1, c1, r2, c2);
		var lines = grid.FindLines();
		// A swap without a line is undone and costs no move.
		if (!Board.Any(lines))
		{
			grid.Swap(r1, c1, r2, c2);
			Refresh();
			return;
		}
		if (level.mode == GameMode.MoveLimit)
		{
			movesLeft--;
		}
		while (Board.Any(lines))
		{
			int ice;
			int cleared = grid.Clear(lines, out ice);
			// E.g. 3 pieces at coefficient 1.25 give 37.5, which Math.Round takes to the even 38.
			score += (int)Math.Round(cleared * PiecePoints * coefficient);
			iceBroken += ice;
			grid.Collapse(lines);
			lines = grid.FindLines();
		}
		// When no swap can make a line the whole board is refilled; Fill changes only pieces, so
		// the ice stays as it is.
		if (!grid.FindSwap(out _, out _, out _, out _))
		{
			grid.Fill();
		}
		Refresh();
		// Goals are checked before the limit, so a clear on the last move wins.
		if (GoalsMet())
		{
			state = GameState.GameClear;
			Debug.Log("GamePlay: clear, score " + score);
			gameController.OnGameCleared();
		}
		else if (level.mode == GameMode.MoveLimit && movesLeft <= 0)
		{
			OutOfLimit();
		}
	}

	int SecondsShown()
	{
		return (int)Math.Ceiling(secondsLeft);
	}

	bool GoalsMet()
	{
		// A stage with score 0 and ice 0 is met after the first accepted swap.
		return score >= level.score && iceBroken >= level.ice;
	}

	void OutOfLimit()
	{
		state = GameState.GameOver;
		Debug.Log("GamePlay: out of " + (level.mode == GameMode.MoveLimit ? "moves" : "time"));
		Refresh();
		gameController.OnContinue();
	}

	void BuildTiles()
	{
		if (tileLabels != null)
		{
			return;
		}
		tileLabels = new UILabel[Board.Size, Board.Size];
		tileButtons = new UIButton[Board.Size, Board.Size];
		for (int r = 0; r < Board.Size; r++)
		{
			for (int c = 0; c < Board.Size; c++)
			{
				var go = new GameObject(r + "_" + c);
				go.transform.parent = board;
				// Tiles are 80 units apart with cell (3, 3) at the centre and row 0 at the top (y
				// = 240).
				go.transform.localPosition = new Vector3((c - 3) * 80, (3 - r) * 80, 0);
				tileLabels[r, c] = go.AddComponent<UILabel>();
				tileButtons[r, c] = go.AddComponent<UIButton>();
				var tile = go.AddComponent<Tile>();
				tile.gamePlay = this;
				tile.row = r;
				tile.col = c;
			}
		}
	}

	void Refresh()
	{
		scoreLabel.text = score.ToString();
		if (level.mode == GameMode.MoveLimit)
		{
			limitLabel.text = "残り" + movesLeft + "手";
		}
		else if (level.mode == GameMode.TimeLimit)
		{
			limitLabel.text = "残り" + SecondsShown() + "秒";
		}
		else
		{
			limitLabel.text = "制限なし";
		}
		progressLabel.text = level.ice > 0 ? "氷 " + iceBroken + "/" + level.ice : "";
		for (int r = 0; r < Board.Size; r++)
		{
			for (int c = 0; c < Board.Size; c++)
			{
				// Ice squares get a * and the selected tile is wrapped in parentheses.
				var text = Letters[(int)grid.items[r, c]] + (grid.squares[r, c] == SquareType.block ? "*" : "");
				tileLabels[r, c].text = r == selRow && c == selCol ? "(" + text + ")" : text;
				tileButtons[r, c].isEnabled = state == GameState.Playing;
			}
		}
	}
}
