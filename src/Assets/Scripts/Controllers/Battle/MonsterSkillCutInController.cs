/*
 * Shows a skill's name and slides it onto the screen. SetSkill writes the name. DoEffect calls
 * Move and then waits the same time, so the caller resumes when the slide should be done. Move
 * pushes the text off to one side of its place and tweens it back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Utils.Repositories;

namespace Selririx.Moefan.Controllers.Battle {
    /// <summary>
    /// モンスター・スキルカットイン機能のコントローラ
    /// </summary>
    public class MonsterSkillCutInController : SelririxMonoBehaviour {
        /// <summary>
        /// スキル名のテキスト
        /// </summary>
        public Text skillNameText;

        /// <summary>
        /// スキルのデータをセットする
        /// </summary>
        /// <param name="skill">スキルのデータ</param>
        public void SetSkill (Models.Entities.UserSkill skill)
        {
            skillNameText.text = skill.name;
        }

        /// <summary>
        /// スキル名の演出
        /// </summary>
        /// <param name="effectSecond">演出時間</param>
        public IEnumerator DoEffect (float effectSecond, bool isRightIn)
        {
            Move (skillNameText.gameObject, isRightIn, effectSecond);
            yield  return new WaitForSeconds (effectSecond);
        }

        /// <summary>
        /// ゲームオブジェクトを移動する
        /// </summary>
        /// <param name="obj">対象のゲームオブジェクト</param>
        /// <param name="isRightIn">右から登場？</param>
        /// <param name="effectSecond">演出時間</param>
        void Move (GameObject obj, bool isRightIn, float effectSecond)
        {
            // The offset is twice the world x of the viewport's top-right corner; if that x is 5,
            // the text starts 10 units right of its place, or 10 units left when isRightIn is
            // false.
            Vector3 max = Camera.main.ViewportToWorldPoint (new Vector3 (1, 1));

            Vector3 basePos = obj.transform.position;

            if (isRightIn)
                obj.transform.position += new Vector3 (max.x * 2, 0, max.z);
            else
                obj.transform.position -= new Vector3 (max.x * 2, 0, max.z);


            // basePos was read before the offset, so the tween ends where the text began.
            iTween.MoveTo (obj, iTween.Hash ("position", basePos, "easetype", iTween.EaseType.easeOutQuart, "time", effectSecond));
        }
    }
}
