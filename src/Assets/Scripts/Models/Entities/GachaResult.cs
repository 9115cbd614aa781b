/*
 * Gacha screen data holding its banners and gachas.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
	public class GachaResult
	{
		public List<Banner> banners;
		public List<Gacha> gachas;
	}
}
