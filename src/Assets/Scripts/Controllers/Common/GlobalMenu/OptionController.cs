/*
 * Opens the game configuration overlay from the assigned prefab through GlobalMenuManager when
 * tapped.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Controllers.GameConfig;
using Selririx.Moefan.Managers;


namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    public class OptionController : Selririx.Framework.SelririxMonoBehaviour
    {
        public GameObject optionOverlayPrefab;

        public void OnTap()
        {
            GlobalMenuManager.Instance.OpenOverlay<GameConfigController>(optionOverlayPrefab);
        }
    }
}
