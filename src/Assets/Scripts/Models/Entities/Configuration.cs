/*
 * Game settings for stone costs, stock limits, loading screens, feature flags and love values; Tip
 * is one loading-screen title and description.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
	public class Configuration
	{
		public class Tip
		{
			public string title;
			public string description;
		}

		public int continueUseStone;
		public int recoverQuestPointStone;
		public int extendMaxMonsterStockStone;
		public int extendMaxMonsterStockCount;
		public int limitMaxMonsterStock;
		public List<Monster> resourceDownloadImageMonsters;
		public List<Monster> loadingImageMonsters;
		public List<Tip> loadingTips;
		public bool serialCodeActive;
		public bool emoteBustReactionActive;
		public bool tapjoyOfferWallActive;
		public string noticeTopUrl;
		public int giveGachaPointForFriend;
		public int giveGachaPointForOther;
		public float swipeAdditionalLoveValue;
		public float tapAdditionalLoveValue;
		public float tutorialSwipeAdditionalLoveValue;
		public float tutorialTapAdditionalLoveValue;
		public long emoteBustActionScale;

		/// <summary>
		/// Stored as a fixed-point count in ten-thousandths: 15000 reads as 1.5.
		/// </summary>
		public float EmoteBustActionScale { get { return this.emoteBustActionScale / 10000f; } }
	}
}
