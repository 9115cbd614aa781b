/*
 * Overlay window for credits that blocks the Android back key action while open, through the
 * shared AndroidBackKeyManager, and lifts the block when closed through OnClose.
 */
using UnityEngine;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Framework;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Credit {
	public class CreditWindowController : OverlayWindowContentController {
		
		public CreditWindowController() {
		}

		public void Start() {
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
		}

		public void OnClose() {
			ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
			Close();
		}
	}
}
