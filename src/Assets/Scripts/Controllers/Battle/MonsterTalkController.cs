/*
 * Plays a monster's talk scene. DoTalk activates the object, slides the monster image in from off
 * the right edge, waits talkEffectSecond and hides the message window. It then fades the image to
 * transparent, restores the image's position and colour and deactivates itself. The three public
 * second values set the slide, hold and fade times.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Params;
using Selririx.Moefan.Loaders;
using Selririx.Moefan.Enums;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Repositories;
using Selririx.Moefan.Utils.Managers;
using Selririx.Moefan.Managers;
using UniLinq;

namespace Selririx.Moefan.Controllers.Battle
{
    /// <summary>
    /// モンスター会話演出コントローラ
    /// </summary>
    public class MonsterTalkController : SelririxMonoBehaviour
    {
        // フェードインにかかる時間(秒)
        public float fadeInEffectSecond;
        // モンスターが会話している時間（秒）
        public float talkEffectSecond;
        // フェードアウトにかかる時間(秒)
        public float fadeOutEffectSecond;

        // モンスターのメッセージタブ
        public MessageWindowController messageWindowController;
        // フェード演出で使うイメージ
        public Image fadeEffectImage;
        // モンスター画像表示
        public Image monsterImage;

        public void Start ()
        {
        }

        /// <summary>
        /// モンスターが会話している演出を再生する
        /// </summary>
        /// <param name="monster">会話するモンスター</param>
        public IEnumerator DoTalk (BattleMonster monster)
        {
            gameObject.SetActive (true);

            Vector3 max = Camera.main.ViewportToWorldPoint (new Vector3 (1, 1));

            Vector3 monsterImageOriginPosition = monsterImage.transform.position;
            // Saved so the image can be restored at the end for the next talk.
            Color monsterImageOriginColor = monsterImage.color;

            // モンスターを画面右外から登場させる
            monsterImage.transform.position = new Vector3 (max.x * 2, monsterImageOriginPosition.y, monsterImageOriginPosition.z);
            // Only x is tweened. The talk wait starts when the slide starts, so with
            // fadeInEffectSecond 1 and talkEffectSecond 0.5 the message hides mid-slide.
            iTween.MoveTo (monsterImage.gameObject,
                          iTween.Hash ("x", monsterImageOriginPosition.x, "easetype", iTween.EaseType.easeInOutBack, "time", fadeInEffectSecond));

            yield return new WaitForSeconds (talkEffectSecond);

            messageWindowController.HideMessage (true);

            iTween.ColorTo (monsterImage.gameObject, iTween.Hash ("color", new Color (0, 0, 0, 0), "time", fadeOutEffectSecond));
            yield return new WaitForSeconds (fadeOutEffectSecond);

            // Stopping leftover tweens first keeps them from moving or recolouring the image after
            // it is restored.
            iTween.Stop (monsterImage.gameObject);
                monsterImage.transform.position = monsterImageOriginPosition;

            monsterImage.color = monsterImageOriginColor;

            gameObject.SetActive (false);

        }
    }
}
