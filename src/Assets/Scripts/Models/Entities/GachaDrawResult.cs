/*
 * Draw result with the user, gained monsters, gacha list and the method used, mapped onto the
 * Method enum.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
	public class GachaDrawResult
	{
		public User user;
		public string drawTradePatternMethod;
		public List<GotUserMonster> gotUserMonsters;
		public List<Gacha> gachas;

		public GachaTradePatternType.Method DrawTradePatternMethod
		{
			get
			{
                // Logs the raw string on every read, before GetMethod throws for an unknown value.
                UnityEngine.Debug.Log("drawTradePatternMethod: " + this.drawTradePatternMethod);
				return GachaTradePatternType.GetMethod(this.drawTradePatternMethod);
			}
		}
	}
}
