/*
 * Switches a check-mark image between main, sub, leader and numbered sprites by setting its
 * override sprite, which leaves the base sprite intact. SetNumber stores the number and shows the
 * numbered mark right away; Show and Hide only enable or disable the image.
 */
using System;
using System.Collections.Generic;
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    public class CheckMarkInfoController : Selririx.Framework.SelririxMonoBehaviour
    {
        public enum CheckMarkType
        {
            MainMark,
            SubMark,
            LeaderMark,
            NumberMark
        }

        public Image checkMarkImage;
        public Sprite mainCheckSprite;
        public Sprite subCheckSprite;
        public Sprite leaderCheckSprite;
        public List<Sprite> numberCheckSprites;

        private int checkNumber;

        private void Awake()
        {
            this.checkNumber = 0;
        }

        public void UpdateView(CheckMarkType checkMarkType)
        {
            switch (checkMarkType)
            {
                case CheckMarkType.MainMark:
                    this.checkMarkImage.overrideSprite = this.mainCheckSprite;
                    break;
                case CheckMarkType.SubMark:
                    this.checkMarkImage.overrideSprite = this.subCheckSprite;
                    break;
                case CheckMarkType.LeaderMark:
                    this.checkMarkImage.overrideSprite = this.leaderCheckSprite;
                    break;
                case CheckMarkType.NumberMark:
                    // Only 1 to 10 map to a sprite, at index number minus one, so SetNumber(3)
                    // shows numberCheckSprites[2]. Other numbers leave the previous sprite in
                    // place, and the list needs ten entries to cover 10.
                    if (this.checkNumber > 0 && this.checkNumber <= 10)
                    {
                        this.checkMarkImage.overrideSprite = this.numberCheckSprites[this.checkNumber - 1];
                    }
                    break;
                default:
                    // Reached only by a value cast to CheckMarkType that lies outside the four
                    // named members.
                    throw new InvalidOperationException();
            }
        }

        public void SetNumber(int number)
        {
            this.checkNumber = number;
            this.UpdateView(CheckMarkType.NumberMark);
        }

        public void Show()
        {
            this.checkMarkImage.enabled = true;
        }

        public void Hide()
        {
            this.checkMarkImage.enabled = false;
        }
    }
}
