/*
 * Creates popup windows from popupWindowPrefab as children of this object and dismisses all of
 * them together.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.UI.PopupWindow;

namespace Selririx.Moefan.Controllers.Common
{
	public class PopupWindowController : SelririxMonoBehaviour
	{
		/* field */
		
		public GameObject popupWindowPrefab;
		
		/* method */
		
		public PopupWindowView Create() {
			return InstantiateAsChild(popupWindowPrefab).GetComponent<PopupWindowView>();
		}


		public void Delete() {
			// Walks direct children only and calls Dismiss on each child's PopupWindowView, so
			// every child here must carry one.
			foreach (Transform child in gameObject.transform) {
				PopupWindowView popupWindowView = child.GetComponent<PopupWindowView>();
				popupWindowView.Dismiss();
			}
		}
	}
}
