/*
 * Stage limits and targets, plus Japanese templates for the requirement text.
 */
using Gram;
using UnityEngine;

namespace App.Model
{
	public class GameStage : AppModel
	{
        /// <summary>
        /// The templates use {0}, {1} and {2} for a move or second limit, ice blocks to break and a
        /// target score, depending on the row. For example, row 3 with 20 and 15 asks for 15 blocks
        /// of ice within 20 moves.
        /// </summary>
        public static readonly string[] RequirementTextFormat = {
			"{0}点を目指せ！",
            "氷を{0}個壊しちゃおう！",
            "氷を{0}個壊し{1}点を目指せ！",
            "{0}手以内に氷を{1}個壊せ！",
            "{0}手以内に{1}点を獲得せよ！",
            "{0}手以内に氷を{1}個壊し{2}点を獲得せよ！",
            "{0}秒以内に氷を{1}個壊せ！",
            "{0}秒以内に{1}点を獲得せよ！",
            "{0}秒以内に氷を{1}個壊し{2}点を獲得せよ！",
		};
		public int stage_id;
		public int move_limit;
		public int time_limit;
		public int erase_block;
		public AppModel.Bool special_block_flag;
		public long last_changed_time_thumb;
	}
}
