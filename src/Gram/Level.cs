using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gram
{
	/// <summary>
	/// One stage of the level table (Resources/Levels.txt): how play is limited, the goals and the ice.
	/// </summary>
	public class Level
	{
		public int stage;
		public GameMode mode;
		public int limit;
		public int score;
		public int ice;
		public List<int[]> iceCells = new List<int[]>();

		static List<Level> levels;

		/// <summary>
		/// The level of a stage (1 to 10); an id outside the table gets the nearest one.
		/// </summary>
		public static Level Get(int stageId)
		{
			if (levels == null)
			{
				var asset = Resources.Load("Levels") as TextAsset;
				levels = Parse(asset.text);
			}
			return levels[Math.Max(0, Math.Min(levels.Count - 1, stageId - 1))];
		}

		// Columns: stage mode limit score ice cells ("row,col" each, or "-"); '#' starts a comment.
		static List<Level> Parse(string text)
		{
			var list = new List<Level>();
			foreach (var raw in text.Split('\n'))
			{
				var line = raw.Trim();
				if (line.Length == 0 || line[0] == '#')
				{
					continue;
				}
				var f = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				var level = new Level();
				level.stage = int.Parse(f[0]);
				level.mode = (GameMode)Enum.Parse(typeof(GameMode), f[1]);
				level.limit = int.Parse(f[2]);
				level.score = int.Parse(f[3]);
				level.ice = int.Parse(f[4]);
				for (int i = 5; i < f.Length; i++)
				{
					if (f[i] == "-")
					{
						continue;
					}
					var rc = f[i].Split(',');
					level.iceCells.Add(new[] { int.Parse(rc[0]), int.Parse(rc[1]) });
				}
				list.Add(level);
			}
			list.Sort((a, b) => a.stage.CompareTo(b.stage));
			return list;
		}

		public bool HasGoal(MissionType type)
		{
			return type == MissionType.Score ? score > 0 : type == MissionType.Block && ice > 0;
		}
	}
}
