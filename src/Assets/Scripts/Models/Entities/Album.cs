/*
 * Album payload pairing summary info with the list of album monsters.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
	public class Album
	{
		public AlbumInfo albumInfo;
		public List<AlbumMonster> albumMonsters;
	}
}
