/*
 * One banner message with its body text, voice id and timeline.
 */
namespace Selririx.Moefan.Models.Entities
{
	public class BannerMessage
	{
		public string voiceId;
		public string timeline;
		public string body;
	}
}
