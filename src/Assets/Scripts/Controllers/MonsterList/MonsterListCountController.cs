/*
 * Shows a current count and a total count in two text fields, each written by SetCount in its
 * default number format.
 */
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class MonsterListCountController : SelririxMonoBehaviour
	{
		public Text currentText;
		public Text totalText;

		public void SetCount(int currentCount, long totalCount)
		{
			currentText.text = string.Format("{0}", currentCount);
			totalText.text = string.Format("{0}", totalCount);
		}
	}
}
