/*
 * Plays the evolution animation. Initialize loads the battle sprite of the monster before
 * evolution and gives the renderer its own material. Render must be called after it and starts a
 * coroutine. The coroutine raises the sprite, adds spell circles, adds the energy effect and fades
 * the monster out. After a global fade it hands the evolved monster to a monster-get director. The
 * callback passed to Render runs only when that director finishes.
 */
using DG.Tweening;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterGet;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList.Evolution
{
    public class Studio2Controller : SelririxMonoBehaviour
    {
        public SpriteRenderer monsterSpriteRenderer;
        public Material monsterSpriteMaterial;
        public BasicTweenPlayer monsterTweenPlayer;
        public GameObject spellCirclesPrefab;
        public GameObject enegryInPrefab;
        public GameObject monsterGetDirectorPrefab;

        private Sprite beforeMonsterSprite;

        private WrappedUserMonster afterUserMonster;
        private bool isFirst;

        private Action onFinish;

        public void Initialize(WrappedUserMonster beforeUserMonster, WrappedUserMonster afterUserMonster, bool isFirst)
        {
            beforeMonsterSprite = MonsterResourceManager.Instance.ReadBattleImage(beforeUserMonster.UserMonster.monster.GetBattleImageId());
            this.afterUserMonster = afterUserMonster;
            this.isFirst = isFirst;

            // Copies the material so changes to this renderer's material leave the shared
            // monsterSpriteMaterial asset unchanged.
            monsterSpriteRenderer.material = new Material(monsterSpriteMaterial);
            monsterSpriteRenderer.sprite = beforeMonsterSprite;
        }

        public void Render(Action onFinish)
        {
            this.onFinish = onFinish;
            StartCoroutine(RenderAnimation());
        }

        /// <summary>
        /// Timeline: the MoveUp tween, then 1 s, the spell circles with the progress sound, then 2
        /// s, the energy effect with FadeOut, then 1.5 s. That makes 4.5 s before the finish sound
        /// and the global fade.
        /// </summary>
        private IEnumerator RenderAnimation()
        {
            monsterTweenPlayer.Play("MoveUp", null);
            yield return new WaitForSeconds(1f);

            GameObject spellCirclesObj = Instantiate(spellCirclesPrefab);
            gameObject.AppendChild(spellCirclesObj, false);

            AudioManager.PlayForSE(SEKey.EvolveProgress);
            yield return new WaitForSeconds(2f);

            GameObject enegryInObj = Instantiate(enegryInPrefab);
            gameObject.AppendChild(enegryInObj, false);
            monsterTweenPlayer.Play("FadeOut", null);
            yield return new WaitForSeconds(1.5f);

            AudioManager.PlayForSE(SEKey.EvolveProgressFinish);
            // The spell circles are destroyed and the director is created inside the fade
            // callback, so the change happens after the 0.5 s fade has finished.
            GlobalMenuManager.Instance.FadeOut(0.5f, () =>
            {
                Destroy(spellCirclesObj);

                GameObject obj = Instantiate(monsterGetDirectorPrefab);
                gameObject.AppendChild(obj, false);

                MonsterGetDirectionController monsterGetDirectionController = obj.GetComponent<MonsterGetDirectionController>();
                monsterGetDirectionController.Initialize(afterUserMonster, false, Color.black);
                monsterGetDirectionController.SEType = MonsterGetDirectionController.SoundType.Evolution;
                monsterGetDirectionController.Render(() =>
                {
                    // Invoked without a null check, so Render needs a non-null callback.
                    onFinish();
                });
            });
        }
    }
}
