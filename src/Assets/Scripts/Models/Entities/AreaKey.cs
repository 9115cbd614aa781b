namespace Selririx.Moefan.Models.Entities
{
	/// <summary>
	/// Entry data for a key; see Area.IsNeedAreKey.
	/// </summary>
	public class AreaKey : BaseEntity
	{
		public long id;
		public string name;
		public string description;
	}
}
