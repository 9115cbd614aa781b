/*
 * Stores help content as named categories, each holding documents with a title and a description;
 * the strings default to empty.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models
{
	public class HelpList
	{
		public List<Help> helps;
	}
	
	public class Help
	{
		public string categoryName = string.Empty;
		public List<HelpDocument> documents;
	}

	public class HelpDocument
	{
		public string title = string.Empty;

		public string description = string.Empty;
	}
}
