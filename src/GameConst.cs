/*
 * Shared enums for game mode, game state, square, item type and subtype, and mission type. None
 * sets explicit values, so reordering entries changes their numbers.
 */
using UnityEngine;


public enum GameMode
{
		NoLimit,
		TimeLimit,
		MoveLimit,
}

public enum GameState
{
		WaitStart,
		WaitConfirm,
		Ready,
		LoadLevel,
		Playing,
		GameOver,
		GameClear,
		Pause,

}

public enum SquareType
{
		empty,
		normal,
		block,
		block_stone,
		block_glass,
}

public enum ItemSubType
{
		normal,
		special,
}

public enum ItemType
{
		green,
		violet,
		red,
		pink,
		blue,
}


public enum MissionType
{
		Score,
		Block,
		Ring,
}
