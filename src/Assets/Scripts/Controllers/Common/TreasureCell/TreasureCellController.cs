/*
 * Shows a closed treasure image chosen by the monster's rarity and, on Open, plays a reveal: a
 * shake, a halo effect with a sound, then a user monster cell in its place. Initialize stores the
 * monster and sets up the image, and must run before Open, which otherwise stops without calling
 * onFinish. When isFirst is set, the global menu fades out and a monster-get direction plays
 * before onFinish; otherwise onFinish follows a short wait.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Common.TreasureCell {

    /* According to getting monster's rarity, select sprite.
     */
    public class TreasureCellController : SelririxMonoBehaviour{

        /* Closed image objects.
         */
        public GameObject closedImageMold;
        public Image closedImage;

        /* Sprites for each rarity.
         */
        public Sprite normalSprite;
        public Sprite rareSprite;
        public Sprite superRareSprite;

        /* Halo.
         */
        public GameObject haloEffectPrefab;

        /* UserMonsterCell Prefab.
         */
        public GameObject userMonsterCellPrefab;

        /* MonsterGetDirection Prefab.
         */
        public GameObject monsterGetDirectorPrefab;

        /* Effect material.
         */
        public Material closedImageMaterial;

        /* Display parameter.
         */
        public float shakeMagnitude = 10f;
        public float shakeSecond = 0.3f;
        public float afterShakeWait = 0.2f;
        public float haloFadeInWait = 0.5f;
        public float haloFadeOutWait = 0.3f;

        /* Inter data.
         */
        private WrappedUserMonster userMonster;
        private bool isFirst;
        private BasicTweenPlayer tweenPlayer;
        private bool initialized = false;
        
        private void Awake(){
            // Keeps the closed image hidden until Initialize or FadeIn turns it on.
            closedImage.enabled = false;
        }

        /* Initialize.
         */
        public void Initialize(WrappedUserMonster userMonster, bool isFirst, bool display = true){

            this.userMonster = userMonster;
            this.isFirst = isFirst;

            // Taken from this GameObject for FadeIn, which therefore needs Initialize first; the
            // next step copies closedImageMaterial so material changes on one cell do not reach
            // the shared asset or other cells.
            tweenPlayer = GetComponent <BasicTweenPlayer> ();

            /* For effect.
             */
            closedImage.material = new Material(closedImageMaterial);

            /* Init image.
             */
            closedImage.sprite = this.SelectSprite (userMonster.Monster.rarity);

            // With display false, the image stays hidden until FadeIn enables it.
            if(!display){
                closedImage.enabled = false;
            }else{
                closedImage.enabled = true;
            }
               
            /* Adjust image position.
             */
            this.AdjustImagePosition(this.rectTransform.rect.height);

            /* Initialized.
             */
            initialized = true;

        }

        /* Fade in.
         */
        public void FadeIn(System.Action callback = null){

            closedImage.enabled = true;
            tweenPlayer.Play ("FadeIn", callback);

        }

        /* Open treasure.
         * After Halo, callback.
         */
        public void Open(System.Action onFinish){
            // The reveal runs as a coroutine on this object, so deactivating or destroying the
            // cell stops it partway.
            StartCoroutine (OpenCoroutine (onFinish));
        }
        
        /* Coroutine for Opening.
         */
        private System.Collections.IEnumerator OpenCoroutine(System.Action onFinish){

            if(!initialized){
                yield break;
            }

            /* Shake.
             */
            Shake();
            // Shake runs in its own coroutine, so this wait starts together with it: with the
            // defaults, the halo appears at 0.2 seconds while the 0.3-second shake is still going.
            yield return new WaitForSeconds (afterShakeWait);

            /* Halo.
             */
            CreateHalo ();
            yield return new WaitForSeconds (haloFadeInWait);

            /* UserMonsterCell.
             */
            CreateUserMonsterCell ();
            // The monster cell is added before the closed image is hidden, so the spot is never
            // left empty.
            closedImage.enabled = false;

            if(isFirst){
                RenderFirstGet(
                    () => {
                        onFinish();
                    }
                );
            }else{
                // With the defaults, a non-first open finishes about 1 second after Open: 0.2 +
                // 0.5 + 0.3.
                yield return new WaitForSeconds (haloFadeOutWait);
                onFinish();
            }

        }

        /*
         * Shake.
         */
        private void Shake(System.Action callback = null){
            StartCoroutine (ShakeCoroutine(callback));
        }
        private System.Collections.IEnumerator ShakeCoroutine(System.Action callback){

            // Shakes the mold's rotation around Z by shakeMagnitude for shakeSecond seconds; the
            // wait below matches that duration before the optional callback.
            iTween.ShakeRotation (closedImageMold, iTween.Hash (
                "z", shakeMagnitude,
                "time", shakeSecond                                                 
            ));

            yield return new WaitForSeconds (shakeSecond);

            if(callback != null){
                callback ();
            }

        }

        /*
         * Halo.
         */
        private void CreateHalo(){

            GameObject haloObj = Instantiate (haloEffectPrefab) as GameObject;
            this.gameObject.AppendChild (haloObj, false);

            /* SE.
             */
            AudioManager.PlayForSE (SEKey.BattleResultTreasureOpen);

        }

        /*
         * UserMonsterCell.
         */
        private void CreateUserMonsterCell(){

            GameObject instance = Instantiate (userMonsterCellPrefab) as GameObject;
            Controllers.Common.MonsterCell.UserMonsterCellController mController;

            this.gameObject.AppendChild (instance, false);

            /* Initialize.
             */
            RectTransform rectTransform = instance.GetComponent<RectTransform> ();

            // Centered anchors plus this cell's sizeDelta make the revealed cell cover the same
            // area as the treasure.
            rectTransform.anchorMin = new Vector2 (0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2 (0.5f, 0.5f);
            rectTransform.sizeDelta = this.rectTransform.sizeDelta;

            mController = instance.GetComponent<Controllers.Common.MonsterCell.UserMonsterCellController>();
            mController.AutoImageLoad = true;
            mController.InfoType = Controllers.Common.MonsterCell.UserMonsterCellController.Info.Rarity;
            mController.SetMonster (userMonster);

        }

        /*
         * First get.
         */
        private void RenderFirstGet(System.Action callback){

            // The 0.3-second menu fade-out completes before the direction is created; the
            // direction object is destroyed when it finishes, and only then does onFinish run.
            GlobalMenuManager.Instance.FadeOut(
                0.3f,
                () => {

                    /* Instantiate direction prefab.
                     */
                    GameObject instance = Instantiate(monsterGetDirectorPrefab) as GameObject;

                    Controllers.Common.MonsterGet.MonsterGetDirectionController mController;
                    mController = instance.GetComponent<Controllers.Common.MonsterGet.MonsterGetDirectionController>();
                    mController.Initialize(userMonster, true, false);
                    mController.Render(
                        () => {
                            Object.Destroy(instance);
                            callback();
                        }
                    );

                }
            );

        }

        /*
         * Return Sprite that is selected according to rarity.
         */
        private Sprite SelectSprite(int rarity){
            // Example: rarity 5 or 4 gives superRareSprite, 3 gives rareSprite, and 2 or lower
            // gives normalSprite.
            if(rarity >= 4){ return superRareSprite; }
            else if(rarity >= 3){ return rareSprite; }
            return normalSprite;
        }

        /*
         * Adjust image position.
         */
        private void AdjustImagePosition(float height){

            Vector3 mPos = closedImageMold.transform.position;
            // Example with height 100, both lossy Y scales 1 and this cell at y 0: the mold moves
            // to y -100, and the image moves back up to y 0, one height above the mold.
            mPos.y = this.transform.position.y - height * closedImageMold.transform.lossyScale.y;
            closedImageMold.transform.position = mPos;

            Vector3 cPos = closedImage.transform.position;
            cPos.y = closedImageMold.transform.position.y + height * closedImage.transform.lossyScale.y;
            closedImage.transform.position = cPos;

        }

    }

}
