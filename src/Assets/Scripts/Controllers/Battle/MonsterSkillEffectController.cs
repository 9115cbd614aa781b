/*
 * Plays the full skill cut-in for a monster. Awake caches the image and both tween players from
 * cutInMainVisual, and DoCutIn then drives them. It sets the cropped character image, slides the
 * skill name in, spawns the element's prefab, plays the voice, slides the shadow and runs the
 * FadeOut and two BlurA tweens. Once all three tweens report completion it destroys the prefab,
 * resets the image, its position and the shadow, deactivates itself and raises onDoCutInAfter.
 * fromRight sets the direction of both the name slide and the shadow.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Utils.Repositories;
using Selririx.Moefan.Enums;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Battle {
    /// <summary>
    /// モンスター・スキルの演出のコントローラ
    /// </summary>
    public class MonsterSkillEffectController : SelririxMonoBehaviour {
        /// <summary>
        /// カットインの演出を行うゲームオブジェクト
        /// </summary>
        public GameObject cutInMainVisual;

        /// <summary>
        /// カットイン・スキル演出のテキストコントローラ
        /// </summary>
        public MonsterSkillCutInController monsterCutInSkillController;

        /// <summary>
        /// 出現するカットインのプレファブを属性から検索するテーブル
        /// </summary>
        public CutInEffectTable cutinPrefabTable;


        /// <summary>
        /// カットイン画像のUIイメージ
        /// </summary>
        Image cutInMainVisualImage;

        /// <summary>
        /// カットイン画像の再生用のゲームオブジェクト
        /// </summary>
        BasicTweenPlayer cutInMainVisualTweenPlayer;

        /// <summary>
        /// カットイン画像の再生用クローンゲームオブジェクト
        /// </summary>
        CloneTweenPlayer cutInMainVisualCloneTweenPlayer;

        /// <summary>
        /// カットイン画像がどちらから入力
        /// </summary>
        public bool fromRight = true;

        /// <summary>
        /// カットイン画像の演出が終わった後に発行するイベント
        /// </summary>
        public event System.Action onDoCutInAfter = () => {};

        /// <summary>
        /// cutInMainVisual needs Image, BasicTweenPlayer and CloneTweenPlayer components;
        /// GetComponent returns null for a missing one, and DoCutIn would then fail when it uses
        /// that component.
        /// </summary>
        void Awake ()
        {
            cutInMainVisualImage = cutInMainVisual.GetComponent<Image> ();
            cutInMainVisualTweenPlayer = cutInMainVisual.GetComponent<BasicTweenPlayer> ();
            cutInMainVisualCloneTweenPlayer = cutInMainVisual.GetComponent<CloneTweenPlayer> ();
        }

        /// <summary>
        /// 立ち絵イメージをセットする
        /// </summary>
        /// <param name="image">カットイン演出に使用するイメージ</param>
        /// <param name="imageCropMiddleCenter">イメージのトリミング位置</param>
        /// <param name="imageCropSize">イメージのトリミングサイズ</param>
        void SetVisual (Sprite image, Vector2 imageCropMiddleCenter, Vector2 imageCropSize)
        {
            cutInMainVisualImage.sprite = image;
            cutInMainVisualImage.rectTransform.sizeDelta = imageCropSize;
            cutInMainVisualImage.transform.localPosition = imageCropMiddleCenter;
        }

        /// <summary>
        /// カットイン演出状態から元の状態のリセットします
        /// </summary>
        void ResetVisual ()
        {
            // A clear colour hides the image until the next cut-in sets it up again.
            cutInMainVisualImage.color = Color.clear;
            cutInMainVisualImage.sprite = null;
        }

        /// <summary>
        /// カットイン演出を実行する
        /// </summary>
        /// <returns>コルーチン</returns>
        public IEnumerator DoCutIn (Models.Entities.UserSkill skill, AudioClip voice, Models.Element cutInElement,
            Sprite characterImage, Vector2 imageCropMiddleCenter, Vector2 imageCropSize)
        {
            gameObject.SetActive (true);

            SetVisual (characterImage, imageCropMiddleCenter, imageCropSize);

            float imageInSecond = 0.5f;
            float shakeSecond = 1;

            // Saved before the 6-unit shift below so the image can be put back at the end.
            Vector3 originPos = cutInMainVisual.transform.position;

            cutInMainVisualImage.transform.position += new Vector3 (6, 0, 0);

            monsterCutInSkillController.SetSkill (skill);

            cutInMainVisualTweenPlayer.Play ("FrameIn");

            GameObject cutInPrefab = null;
            // TryGetValue leaves cutInPrefab null for an element with no table entry, and
            // instantiating null fails, so every element passed in needs an entry.
            cutinPrefabTable.GetTable ().TryGetValue (cutInElement, out cutInPrefab);


            var cutInObject = UnityEngine.Object.Instantiate (cutInPrefab, Vector3.zero, Quaternion.identity) as UnityEngine.Object;



            // The name slide runs alongside, and this coroutine waits the same 0.5 seconds before
            // moving on.
            StartCoroutine (monsterCutInSkillController.DoEffect (imageInSecond, fromRight));
            yield return new WaitForSeconds (imageInSecond);


            if (voice != null) {
                AudioManager.PlayForVoice (voice);
            }

            yield return new WaitForSeconds (0.2f);

            // The same Shadow is animated by SlideShadow and set back to (1, -1) at the end.
            var shadow = GetComponentOrAddComponent<Shadow> (cutInMainVisual.gameObject);
            StartCoroutine (SlideShadow (shadow, shakeSecond));

            // 画像全体が除徐に逆方向にスライドする
            bool wait1 = true;
            // Each wait flag is cleared by its tween's completion callback. The steps so far take
            // 0.5 + 0.2 + 1 + 0.05 seconds, about 1.75 seconds, before polling starts.
            cutInMainVisualTweenPlayer.Play ("FadeOut", () => {
                wait1 = false;
            });
            yield return new WaitForSeconds (shakeSecond);

            // ブラーの演出と同時に画像が膨張する
            bool wait2 = true;
            cutInMainVisualCloneTweenPlayer.Play ("BlurA", () => {
                wait2 = false;
            });
            yield return new WaitForSeconds (0.05f);

            bool wait3 = true;
            cutInMainVisualCloneTweenPlayer.Play ("BlurA", () => {
                wait3 = false;
            });

            // Polls once per frame until all three tweens have finished; if any callback never
            // fires, this coroutine never ends and the cleanup below never runs.
            while (wait1 || wait2 || wait3)
                yield return new WaitForEndOfFrame ();

            UnityEngine.Object.Destroy (cutInObject);
            ResetVisual ();

            cutInMainVisual.gameObject.transform.position = originPos;
            shadow.effectDistance = new Vector2 (1, -1);

            // Nothing after this yields, so onDoCutInAfter is still raised in the same step, after
            // everything is reset.
            gameObject.SetActive (false);

            onDoCutInAfter ();
        }

        /// <summary>
        /// カットイン画像とカットインのエフェクトをスライドさせる
        /// </summary>
        /// <param name="shadow">影の演出を行うUI</param>
        /// <param name="effectSecond">演出時間</param>
        IEnumerator SlideShadow (Shadow shadow, float effectSecond)
        {
            // 時間のカウント
            float totalSecond = 0;
            // 1フレームごとの移動量
            float v = 0.1f;
            // 現在の影の位置
            float current = 0;

            // 右から入ってくるか
            if (!fromRight)
                v *= -1;

            // 演出時間になるまでループ
            while (totalSecond < effectSecond) {
                // Moves the shadow's x by 0.1 per frame, or by -0.1 when entering from the left,
                // and keeps its y. If DeltaTime reports 1/60 each frame, the one-second effect
                // runs about 60 frames and ends near 6.
                current += v;

                shadow.effectDistance = new Vector2 (current, shadow.effectDistance.y);

                yield return new WaitForEndOfFrame ();

                totalSecond += TimeManager.Instance.DeltaTime;
                // The ±60 cap stops the slide after roughly 600 frames even if the time total is
                // slow to grow.
                if (current > 60 || current < -60)
                    break;
            }
        }
    }
}
