/*
 * Plays the multi-draw reveal for RootStoneController as a coroutine. For each drawn stone it
 * shows the sprite, attaches a flash effect and plays a sound. It then spawns a star effect chosen
 * by the payment method and invokes the callback last.
 */
using System;
using System.Collections;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.GachaDirector
{
    public partial class RootStoneController
    {
        // ===============================================
        // RenderBreakAll

        /// <summary>
        /// 複数回召喚: 引いた数だけ子の石を順に出して光らせ、最後に星を出す
        /// </summary>
        private IEnumerator RenderBreakAllCoroutine(Action callback)
        {
            // The loop stops at whichever is smaller, childStones.Count or count. Each stone adds
            // a 0.1 s wait, so 10 stones take about 1 s before the stars appear.
            for (int i = 0; i < childStones.Count && i < count; i++)
            {
                GameObject stone = childStones[i];
                stone.GetComponent<SpriteRenderer>().enabled = true;
                GameObject flashEffectObj = Instantiate(smallFlashEffectPrefab);
                stone.AppendChild(flashEffectObj);
                AudioManager.PlayForSE(SEKey.GachaSE2);
                yield return new WaitForSeconds(0.1f);
            }

            AudioManager.PlayForSE(SEKey.GachaSE1);
            if (method == GachaTradePatternType.Method.GachaPoint)
            {
                GameObject starsEffectObj = Instantiate(freeStarsEffectPrefab);
                gameObject.AppendChild(starsEffectObj);
            }
            else
            {
                GameObject starsEffectObj = Instantiate(starsEffectPrefab);
                gameObject.AppendChild(starsEffectObj);
            }
            callback();
        }
    }
}
