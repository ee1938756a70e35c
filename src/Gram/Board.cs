using System;

namespace Gram
{
	/// <summary>
	/// The match-3 grid: a piece colour and a square type per cell, row 0 at the top.
	/// </summary>
	public class Board
	{
		public const int Size = 7;

		public readonly ItemType[,] items = new ItemType[Size, Size];
		public readonly SquareType[,] squares = new SquareType[Size, Size];

		readonly Random random;

		public Board(Random random_)
		{
			random = random_;
		}

		static bool InRange(int row, int col)
		{
			return row >= 0 && row < Size && col >= 0 && col < Size;
		}

		public static bool Adjacent(int r1, int c1, int r2, int c2)
		{
			return Math.Abs(r1 - r2) + Math.Abs(c1 - c2) == 1;
		}

		/// <summary>
		/// Fills every cell with a random colour that makes no line, until some swap makes one.
		/// </summary>
		public void Fill()
		{
			do
			{
				for (int r = 0; r < Size; r++)
				{
					for (int c = 0; c < Size; c++)
					{
						do
						{
							items[r, c] = RandomItem();
						}
						while (MakesLine(r, c));
					}
				}
			}
			while (!FindSwap(out _, out _, out _, out _));
		}

		ItemType RandomItem()
		{
			return (ItemType)random.Next(5);
		}

		// A line ending at (row, col) from the left or from above (for the filling order).
		bool MakesLine(int row, int col)
		{
			var t = items[row, col];
			return (col >= 2 && items[row, col - 1] == t && items[row, col - 2] == t)
				|| (row >= 2 && items[row - 1, col] == t && items[row - 2, col] == t);
		}

		public void Swap(int r1, int c1, int r2, int c2)
		{
			var t = items[r1, c1];
			items[r1, c1] = items[r2, c2];
			items[r2, c2] = t;
		}

		/// <summary>
		/// The cells that are part of a horizontal or vertical line of three or more.
		/// </summary>
		public bool[,] FindLines()
		{
			var marked = new bool[Size, Size];
			for (int r = 0; r < Size; r++)
			{
				for (int c = 0; c < Size; c++)
				{
					MarkRun(marked, r, c, 0, 1);
					MarkRun(marked, r, c, 1, 0);
				}
			}
			return marked;
		}

		void MarkRun(bool[,] marked, int r, int c, int dr, int dc)
		{
			int n = 1;
			while (InRange(r + dr * n, c + dc * n) && items[r + dr * n, c + dc * n] == items[r, c])
			{
				n++;
			}
			if (n < 3)
			{
				return;
			}
			for (int i = 0; i < n; i++)
			{
				marked[r + dr * i, c + dc * i] = true;
			}
		}

		/// <summary>
		/// Clears the marked pieces: returns how many were cleared and counts the ice broken under them.
		/// </summary>
		public int Clear(bool[,] marked, out int iceBroken)
		{
			int cleared = 0;
			iceBroken = 0;
			for (int r = 0; r < Size; r++)
			{
				for (int c = 0; c < Size; c++)
				{
					if (!marked[r, c])
					{
						continue;
					}
					cleared++;
					if (squares[r, c] == SquareType.block)
					{
						squares[r, c] = SquareType.normal;
						iceBroken++;
					}
				}
			}
			return cleared;
		}

		/// <summary>
		/// Lets the pieces above the cleared cells fall, and fills the top with new ones.
		/// </summary>
		public void Collapse(bool[,] marked)
		{
			for (int c = 0; c < Size; c++)
			{
				int write = Size - 1;
				for (int r = Size - 1; r >= 0; r--)
				{
					if (!marked[r, c])
					{
						items[write--, c] = items[r, c];
					}
				}
				while (write >= 0)
				{
					items[write--, c] = RandomItem();
				}
			}
		}

		public static bool Any(bool[,] marked)
		{
			foreach (var m in marked)
			{
				if (m)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A swap of neighbours that makes a line; false when none.
		/// </summary>
		public bool FindSwap(out int r1, out int c1, out int r2, out int c2)
		{
			for (r1 = 0; r1 < Size; r1++)
			{
				for (c1 = 0; c1 < Size; c1++)
				{
					for (int d = 0; d < 2; d++)
					{
						r2 = r1 + d;
						c2 = c1 + 1 - d;
						if (!InRange(r2, c2))
						{
							continue;
						}
						Swap(r1, c1, r2, c2);
						var lines = FindLines();
						Swap(r1, c1, r2, c2);
						if (Any(lines))
						{
							return true;
						}
					}
				}
			}
			r1 = c1 = r2 = c2 = -1;
			return false;
		}
	}
}
