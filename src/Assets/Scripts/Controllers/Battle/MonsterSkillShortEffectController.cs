/*
 * Plays a short, one-shot skill cut-in. DoCutIn loads the monster's battle image and its short
 * crop setting, then shifts the image off its place and shrinks it to zero. It then activates,
 * plays cutInAudio and tweens the scale and position back while the skill name slides in from the
 * other side. After cutInSecond plus waitSecond it destroys its own GameObject, so each instance
 * runs DoCutIn once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Utils.Repositories;
using Selririx.Moefan.Enums;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Battle {
    /// <summary>
    /// モンスター・スキルの演出のコントローラ
    /// </summary>
    public class MonsterSkillShortEffectController : SelririxMonoBehaviour {
        /// <summary>
        /// カットインの演出を行うゲームオブジェクト
        /// </summary>
        public Image cutInMainVisualImage;

        /// <summary>
        /// カットイン・スキル演出のテキストコントローラ
        /// </summary>
        public MonsterSkillCutInController monsterCutInSkillController;

        public AudioClip cutInAudio = null;

        /// <summary>
        /// カットイン画像がどちらから入力
        /// </summary>
        public bool fromRight = true;

        /// <summary>
        /// 立ち絵イメージをセットする
        /// </summary>
        /// <param name="image">カットイン演出に使用するイメージ</param>
        /// <param name="imageCropMiddleCenter">イメージのトリミング位置</param>
        /// <param name="imageCropSize">イメージのトリミングサイズ</param>
        void SetMainVisual (Sprite image, Vector2 imageCropMiddleCenter, Vector2 imageCropSize)
        {
            // overrideSprite is shown in place of the Image's sprite while leaving that sprite
            // assigned.
            cutInMainVisualImage.overrideSprite = image;
            SetCrop (cutInMainVisualImage, imageCropMiddleCenter, imageCropSize);
        }
		
        /// <summary>
        /// カットインのクロップをセットする
        /// </summary>
        void SetCrop (Image image, Vector2 imageCropMiddleCenter, Vector2 imageCropSize)
        {
            image.rectTransform.sizeDelta = imageCropSize;
            image.transform.localPosition = imageCropMiddleCenter;
        }
		
        /// <summary>
        /// カットイン演出を実行する
        /// </summary>
        /// <returns>コルーチン</returns>
        public IEnumerator DoCutIn (BattleMonster existentMonster, Models.Entities.UserSkill skill, float cutInSecond, float waitSecond)
        {
            // The image and the crop setting are both looked up by the same battle image id.
            Sprite characterImage = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage (existentMonster.Param.Monster.GetBattleImageId ());
            MonsterPosition monsteCutInSetting = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadMonsterPosition (existentMonster.Param.Monster.GetBattleImageId ());
			
            SetMainVisual (characterImage, monsteCutInSetting.Short ().MiddleCenter (), monsteCutInSetting.Short ().Size ());
			
            // Read after the crop is set, so the tween returns the image to the cropped position.
            Vector3 originPos = cutInMainVisualImage.gameObject.transform.position;
            Vector3 size = Camera.main.ViewportToWorldPoint (new Vector3 (1, 0));
            var cutInImage = cutInMainVisualImage.gameObject;
            var originScale = cutInImage.transform.localScale;
			
			
            if (fromRight) {
                // Half of the viewport's bottom-right world point is used as the offset; if that
                // point is (8, -4), the image starts at (+4, -2) from its place, or at (-4, -2)
                // when fromRight is false.
                cutInImage.transform.localPosition += new Vector3 (size.x / 2, size.y / 2);
            } else {
                cutInImage.transform.localPosition += new Vector3 (-size.x / 2, size.y / 2);
            }
			
            // Zero x and y scale makes the image grow from nothing over cutInSecond.
            cutInImage.transform.localScale = new Vector3 (0, 0, 1);
            monsterCutInSkillController.SetSkill (skill);
			
            this.gameObject.SetActive (true);
            AudioManager.PlayForSE (cutInAudio);
            iTween.ScaleTo (cutInImage, iTween.Hash ("scale", originScale, "time", cutInSecond));
            iTween.MoveTo (cutInMainVisualImage.gameObject, iTween.Hash ("position", originPos, "easetype", iTween.EaseType.easeInOutBack, "time", cutInSecond));
            // The name enters from the side opposite the image.
            StartCoroutine (monsterCutInSkillController.DoEffect (cutInSecond, !fromRight));


            yield return new WaitForSeconds (cutInSecond + waitSecond);
            // Destroying the object also ends this coroutine, so nothing can follow it.
            Destroy (gameObject);
        }
    }
}
