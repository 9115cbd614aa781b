/*
 * Shows one status effect icon. Initialize sets the sprite, the count text and a buff or debuff
 * mark. MonsterStatusIconsController hooks OnChangeSecond and OnDisableStatus to the status's
 * events. OnDestroy raises onDie so those subscriptions can be dropped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Utils.Repositories;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models;
using UniLinq;

namespace Selririx.Moefan.Controllers.Battle
{
    public class MonsterStatusIconController : SelririxMonoBehaviour
    {
        public Image icon;

        public Text rest;

        public GameObject buffMark;

        public GameObject debuffMark;

        readonly string TextNone = string.Empty;
        readonly string TextMax = "99";

        bool isBarrier;

        public event System.Action onDie = () => { };

        public void Initialize(Sprite icon, int count, bool isBuff, bool isDebuff, bool isBarrier)
        {
            this.isBarrier = isBarrier;
            this.icon.overrideSprite = icon;
            SetTime(count);

            // Buff wins when both flags are set; the marks are only ever switched on here, never
            // off.
            if (isBuff)
            {
                buffMark.SetActive(true);
            }
            else if (isDebuff)
            {
                debuffMark.SetActive(true);
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }


        /// <summary>
        /// count is not used: the text is always set to the empty TextNone.
        /// </summary>
        void SetTime(float count)
        {
            rest.text = TextNone;
        }

        public void OnChangeSecond(int second)
        {
            SetTime(second);
        }

        public void OnDisableStatus()
        {
            Hide();
        }


        /// <summary>
        /// Unity calls this when the object is destroyed, so onDie fires once per icon.
        /// </summary>
        void OnDestroy()
        {
            onDie();
        }
    }
}
