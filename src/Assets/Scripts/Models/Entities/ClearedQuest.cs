/*
 * Cleared quest record identified only by its id.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class ClearedQuest
	{
		public long id;
	}
}
