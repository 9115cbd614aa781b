namespace Selririx.Moefan.Models.Entities
{
	/// <summary>
	/// Message text with its timeline and voiceId.
	/// </summary>
	public class AreaCategoryMessage
	{
		public string message;
		public string timeline;
		public string voiceId;
	}
}
