/*
 * Displays one received-history entry; PresentBoxController fills the icon, name, count,
 * description and received-time text through separate setters.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.PresentBox
{
	public class PresentHistoryCellController : SelririxMonoBehaviour
	{
		public ItemIconController itemIconController;
		public Text itemName;
		public Text itemCount;
		public Text itemDescription;
		public Text itemReceived;

		public void SetIcon(Item.Kind itemKind, long value)
		{
			itemIconController.InitializeIcon(itemKind, value);
		}

		public void SetName(string name)
		{
			itemName.text = name;
		}

		public void SetCount(long count)
		{
			// A count of 1 or less leaves the field blank; 3 shows "x 3".
			if (count > 1L)
			{
				itemCount.text = string.Format("x {0}", count);
			}
			else
			{
				itemCount.text = string.Empty;
			}
		}

		public void SetDescription(string description)
		{
			itemDescription.text = description;
		}

		public void SetReceived(string received)
		{
			itemReceived.text = received;
		}
	}
}
