/*
 * Album entry pairing a monster with whether it is owned.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class AlbumMonster
	{
		public bool isOwned;
		public Monster monster;
	}
}
