/*
 * Album summary holding a single count field.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class AlbumInfo
	{
		public long myWifeRaceCount;
	}
}
