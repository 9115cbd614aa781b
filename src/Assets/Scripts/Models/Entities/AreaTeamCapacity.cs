namespace Selririx.Moefan.Models.Entities
{
	/// <summary>
	/// Maps one level to a capacity, as looked up by Area.GetCapacity.
	/// </summary>
	public class AreaTeamCapacity : BaseEntity
	{
		public int level;
		public int capacity;
	}
}
