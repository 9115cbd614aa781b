/*
 * Battle result window. It hides itself on Start and is shown again by Appear. It displays the
 * earned experience and forwards clicks through onMouseDown. ShowLootArea slides the loot panel
 * down by its own height and returns once the slide has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers;


namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleGameResultWindowController : SelririxMonoBehaviour
    {
        public GameObject lootArea;
        public Text expText;
        /// <summary>
        /// Shared by the tween duration and the wait in ShowLootArea, so the two stay in step.
        /// </summary>
        private float movingDownTime = 1.8f;

        public event System.Action onMouseDown = () => {};

        private void Start()
        {
            this.gameObject.SetActive(false);
        }

        public IEnumerator Appear()
        {
            this.gameObject.SetActive(true);

            yield return null;
        }

        private void SetExp(long exp)
        {
            expText.text = exp.ToString();
        }

        public void OnAddExp(long exp)
        {
            SetExp(exp);
        }

        public void OnMouseDown()
        {
            onMouseDown();
        }

        public IEnumerator ShowLootArea()
        {
            var lootAreaRectTransform = lootArea.GetComponent<RectTransform>();
            // The move distance is the panel's height times its world-space vertical scale, so the
            // panel moves by exactly its own height. For example, a height of 200 at a
            // lossyScale.y of 0.01 moves it 2 world units.
            iTween.MoveBy(lootArea, iTween.Hash(
                "amount", Vector3.down * lootAreaRectTransform.sizeDelta.y * lootArea.transform.lossyScale.y,
                "time", movingDownTime,
                "easetype", iTween.EaseType.easeOutQuart));

            // Waiting exactly the tween's time lets the caller continue when the slide ends.
            yield return new WaitForSeconds(movingDownTime);
        }

    }
}
