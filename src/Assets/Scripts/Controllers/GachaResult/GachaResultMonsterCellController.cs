/*
 * Shows one drawn monster as a card in the gacha result. Initialize stores the monster and its
 * first-time flag, picks a sprite by rarity and hides the image; FadeIn then shows it with a
 * tween. Open plays a sound and a halo, and after 0.5 s swaps the card for a
 * UserMonsterCellController cell. For a first-time monster it then calls onFirstGet and waits
 * until Continue is called before invoking onFinish.
 */
using System;
using System.Collections;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.GachaResult
{
    public class GachaResultMonsterCellController : Framework.SelririxMonoBehaviour
    {
        public Sprite superRareSprite;
        public Sprite rareSprite;
        public Sprite normalSprite;
        public GameObject haloEffectPrefab;
        public GameObject userMonsterCellPrefab;

        private WrappedUserMonster userMonster;
        public WrappedUserMonster UserMonster
        {
            get { return userMonster; }
        }

        private bool isFirst;

        private Image image;
        private BasicTweenPlayer tweenPlayer;
        /// <summary>
        /// True while Open waits for Continue after a first-time monster. OpenCoroutine polls it
        /// every frame.
        /// </summary>
        private bool openWait;

        // ===============================================
        // Initialize

        public void Initialize(WrappedUserMonster userMonster, bool isFirst)
        {
            this.userMonster = userMonster;
            this.isFirst = isFirst;

            // Components are fetched here rather than in Awake, so FadeIn and Open need Initialize
            // to have run first.
            image = GetComponent<Image>();
            tweenPlayer = GetComponent<BasicTweenPlayer>();
            openWait = false;

            InitializeImage(userMonster.Monster.rarity);
        }

        private void InitializeImage(int rarity)
        {
            // Rarity 4 or more gets superRareSprite and 3 gets rareSprite. Anything lower, for
            // example 2 or 0, gets normalSprite.
            if (rarity >= 4)
            {
                image.sprite = superRareSprite;
            }

            else if (rarity >= 3)
            {
                image.sprite = rareSprite;
            }
            else
            {
                image.sprite = normalSprite;
            }

            image.enabled = false;
        }

        // ===============================================
        // FadeIn

        public void FadeIn(Action callback = null)
        {
            image.enabled = true;
            tweenPlayer.Play("FadeIn", callback);
        }

        // ===============================================
        // Open

        public void Open(Action onFirstGet, Action onFinish)
        {
            StartCoroutine(OpenCoroutine(onFirstGet, onFinish));
        }

        private IEnumerator OpenCoroutine(Action onFirstGet, Action onFinish)
        {
            AudioManager.PlayForSE(SEKey.GachaSE4);

            //Halo
            CreateHalo();
            yield return new WaitForSeconds(0.5f);

            //UserMonsterCell
            CreateUserMonsterCell();
            image.enabled = false;

            if (isFirst)
            {
                // Set before onFirstGet, so a Continue that arrives during that call is not
                // overwritten.
                openWait = true;
                onFirstGet();
            }

            // Without a first-time monster openWait stays false, and onFinish runs in the same
            // frame that the cell is created.
            while (openWait)
            {
                yield return new WaitForEndOfFrame();
            }
            onFinish();
        }

        public void Continue()
        {
            openWait = false;
        }

        private void CreateHalo()
        {
            GameObject haloEffectObj = Instantiate(haloEffectPrefab);
            gameObject.AppendChild(haloEffectObj);
        }

        private void CreateUserMonsterCell()
        {
            GameObject cellObj = Instantiate(userMonsterCellPrefab);
            gameObject.AppendChild(cellObj);

            RectTransform cellRectTransform = cellObj.GetComponent<RectTransform>();
            // Centers the new cell and gives it this card's size, so it sits exactly over the now
            // hidden image.
            cellRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            cellRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            cellRectTransform.sizeDelta = rectTransform.sizeDelta;

            UserMonsterCellController cellController = cellObj.GetComponent<UserMonsterCellController>();
            cellController.AutoImageLoad = true;
            cellController.InfoType = UserMonsterCellController.Info.Rarity;
            cellController.SetMonster(userMonster);
        }
    }

}
