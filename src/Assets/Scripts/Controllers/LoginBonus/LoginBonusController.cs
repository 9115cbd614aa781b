/*
 * Displays one login bonus item in an overlay window. RenderResult stores the result and event
 * flag, then chooses the background and label sprites by the event flag and the icon by the item
 * kind. It fills in the name and count, adds a star particle effect and plays the FadeIn tween.
 * The close button closes the window and then runs the callback assigned through the write-only
 * CloseCallBack property, which is how the home screen chains several bonus windows.
 */
using System;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Selririx.Moefan.Controllers.LoginBonus
{
    public class LoginBonusController : Common.GlobalMenu.OverlayWindowContentController
    {
        #region UIプロパティ

        public Text nameText;
        public Text countText;
        public Image image;

        public Image backgroundPanelImage;
        public Image labelImage;

        public Sprite normalBackgroundSprite;
        public Sprite eventBackgroundSprite;
        public Sprite normalLabelSprite;
        public Sprite eventLabelSprite;

        public Sprite goldSprite;
        public Sprite stoneSprite;
        public Sprite gachaTicketSprite;
        public Sprite gachaPointSprite;
        public Sprite questPointSprite;
        public Sprite areaKeySprite;

        public GameObject starPrefab;

        public Views.Tween.Player.Impl.BasicTweenPlayer tweenPlayer;
        public GameObject particleContainer;

        #endregion

        /// <summary>
        /// Must be assigned before the close button is pressed, because OnCloseButton invokes the
        /// delegate without a null check.
        /// </summary>
        public System.Action CloseCallBack
        {
            set { closeCallBack = value; }
        }

        /// <summary>
        /// The result and event flag are stored before the three render helpers run, since those
        /// helpers read the fields rather than taking arguments.
        /// </summary>
        public void RenderResult(LoginBonusReceiveResult.Result result, bool isEvent)
        {
            this.result = result;
            this.isEvent = isEvent;
            BackgroundOff();

            RenderIcon();
            RenderBackground();
            RenderLabel();

            nameText.text = string.Format("{0}", result.userPresent.name);
            // The count is prefixed with "×", so an itemCount of 5 shows as ×5.
            countText.text = string.Format("×{0}", result.userPresent.itemCount);

            GameObject effect = Object.Instantiate(starPrefab);
            particleContainer.AppendChild(effect);

            tweenPlayer.Play("FadeIn");
        }
        private void RenderLabel()
        {
            if (isEvent) {
                labelImage.sprite = eventLabelSprite;
            } else {
                labelImage.sprite = normalLabelSprite;
            }
        }
        private void RenderBackground()
        {
            if (isEvent) {
                backgroundPanelImage.sprite = eventBackgroundSprite;
            } else {
                backgroundPanelImage.sprite = normalBackgroundSprite;
            }
        }
        private void RenderIcon()
        {
            // The override is cleared first so that a reused window does not keep the previous
            // item's icon.
            image.overrideSprite = null;
            switch (result.userPresent.GetItemKind())
            {
                case Item.Kind.Gold:
                    image.overrideSprite = goldSprite;
                    break;

                case Item.Kind.Stone:
                    image.overrideSprite = stoneSprite;
                    break;

                case Item.Kind.GachaTicket:
                    image.overrideSprite = gachaTicketSprite;
                    break;
                    
                case Item.Kind.GachaPoint:
                    image.overrideSprite = gachaPointSprite;
                    break;
                    
                case Item.Kind.QuestPoint:
                    image.overrideSprite = questPointSprite;
                    break;

                // Monster rewards use the monster's own icon, loaded by itemId, instead of a fixed
                // sprite.
                case Item.Kind.Monster:
                    image.overrideSprite = MonsterResourceManager.Instance.ReadIconImage(result.userPresent.itemId);
                    break;
                    
                case Item.Kind.AreaKey:
                    image.overrideSprite = areaKeySprite;
                    break;
                default:
                    // An item kind without a sprite throws instead of showing an empty icon.
                    throw new System.InvalidOperationException();
            }
        }

        public void OnCloseButton()
        {
            // The window is closed before the callback runs, so the callback can open the next
            // window without two being shown at once.
            Close();
            this.closeCallBack();
        }

        private Action closeCallBack;

        LoginBonusReceiveResult.Result result;

        private bool isEvent;
    }
}
