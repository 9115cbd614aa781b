/*
 * Help category holding a list of titled tip entries.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
	public class Help
	{
		public class Tips
		{
			public string title;
			public string body;
		}

		public string category;
		public List<Tips> tips;
	}
}
