using UnityEngine;

namespace Gram
{
	/// <summary>
	/// One board cell's button: passes its click to the puzzle.
	/// </summary>
	public class Tile : MonoBehaviour
	{
		public GamePlay gamePlay;
		public int row;
		public int col;

		void OnClick()
		{
			gamePlay.OnTileClick(row, col);
		}
	}
}
