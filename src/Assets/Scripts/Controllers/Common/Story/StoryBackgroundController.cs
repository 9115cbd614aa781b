/*
 * Drives a story scene's backdrop. A UI Image shows either a loaded sprite or a flat color. An
 * area background prefab can be instantiated under a placement object. iTween shakes move the root
 * object. Setting an image or color through the SetBackground methods also destroys any area
 * prefab. Shakes are stopped by their tween name. Starting a looped shake or an impact first stops
 * both kinds, and stopping an impact runs its pending callback.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using System;

namespace Selririx.Moefan.Controllers.Common.Story
{
    public class StoryBackgroundController : SelririxMonoBehaviour
    {
        public GameObject backgroundRootObject;
        public UnityEngine.UI.Image image;
        public GameObject backgroundPrefabPositionObject;

        private GameObject backgroundObject;
        /// <summary>
        /// Holds the callback of the impact in progress, so an impact cut short by StopAllShake
        /// still has its callback run once before the field is cleared.
        /// </summary>
        private Action impactCallback;

        public enum ShakePower
        {
            Weak,
            Strong,
        }
        /// <summary>
        /// Tween names passed to iTween.StopByName so that each kind of shake can be stopped
        /// without touching the other.
        /// </summary>
        private readonly string ShakeAnimationName = "StoryBackground.ShakeStart";
        private readonly string ImpactShakeAnimationName = "StoryBackground.ImactShake";

#region 背景画像
        public void SetImage(string path)
        {
            Sprite sprite = ApplicationSelririxMonoBehaviour<ResourceManager>.Instance.Load<Sprite>(path);
            image.sprite = sprite;
            // White leaves the sprite untinted and also resets any color or alpha left behind by
            // SetColor.
            image.color = Color.white;
        }

        public void SetColor(Color color)
        {
            // With no sprite the Image fills its rect with the plain color, so the alpha of color
            // decides how much of the scene behind shows through.
            image.sprite = null;
            image.color = color;
        }

        public void SetBackgroundImage(string path)
        {
            SetImage(path);
            RemoveBackgroundArea();
        }
        public void SetBackgroundColor(Color color)
        {
            SetColor(color);
            RemoveBackgroundArea();
        }

        public void SetBackgroundColorBlack()
        {
            SetBackgroundColor(Color.black);
        }

        /// <summary>
        /// Uses black with the given alpha: the default 0 makes the backdrop fully see-through, and
        /// 0.5 makes it half see-through.
        /// </summary>
        public void SetBackgroundColorTransparent(float alpha = 0)
        {
            SetBackgroundColor(new Color(0f, 0f, 0f, alpha));
        }

        public void SetBackgroundColorHalfTransparent()
        {
            SetBackgroundColorTransparent(0.5f);
        }
#endregion

#region エリア背景
        public void SetBackgroundArea(long backgroundImageId, string type = "normal")
        {
            GameObject background = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.ReadAreaBackground(backgroundImageId, type);
            // The instance is kept in backgroundObject so that RemoveBackgroundArea can destroy
            // it.
            backgroundObject = Instantiate(background);
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // placement object instead of preserving its world pose.
            backgroundObject.transform.SetParent(backgroundPrefabPositionObject.transform, false);
        }

        public void RemoveBackgroundArea()
        {
            // Unity's equality operator reports a destroyed object as null, so a second call after
            // the Destroy does nothing.
            if (backgroundObject != null)
            {
                Destroy(backgroundObject);
            }
        }
#endregion

#region 揺れ
        public void StartShake(ShakePower power)
        {
            // Stops any looped shake and ends a pending impact with its callback, so that only one
            // shake moves the root at a time.
            StopAllShake();

            float x = 0f;
            float y = 0f;
            // Only the vertical amount differs: Weak shakes 0.3 on y and Strong shakes 1.0, and
            // both shake 0.05 on x.
            switch (power)
            {
                case ShakePower.Weak:
                    x = 0.05f;
                    y = 0.3f;
                    break;
                case ShakePower.Strong:
                    x = 0.05f;
                    y = 1.0f;
                    break;
            }

            // The loop looptype restarts the 10-second shake with no end, so it lasts until
            // StopShake or another shake call.
            iTween.ShakePosition(
                backgroundRootObject, 
                iTween.Hash(
                    "name", ShakeAnimationName,
                    "x", x,
                    "y", y,
                    "time", 10f,
                    "looptype", "loop"
                )
            );
        }

        public void StopShake()
        {
            iTween.StopByName(ShakeAnimationName);
        }

        public void Impact(Action callback)
        {
            // Because earlier shakes are stopped first, a previous unfinished impact has its
            // callback run before this one is stored.
            StopAllShake();
            impactCallback = callback;
            float x = 1;
            float y = 1;

            // After 0.5 seconds iTween sends StopImpactShake to this GameObject with callback as
            // its argument.
            iTween.ShakePosition(
                backgroundRootObject,
                iTween.Hash(
                    "name", ImpactShakeAnimationName,
                    "x", x,
                    "y", y,
                    "time", 0.5f,
                    "oncomplete", "StopImpactShake",
                    "oncompletetarget", gameObject,
                    "oncompleteparams", callback
                )
            );
        }

        /// <summary>
        /// Runs the callback it is given, or the stored impactCallback when none is passed (as when
        /// StopAllShake calls it). The field is cleared before the call, so a stored callback runs
        /// only once.
        /// </summary>
        private void StopImpactShake(Action callback = null)
        {
            iTween.StopByName(ImpactShakeAnimationName);
            if (callback == null)
            {
                callback = impactCallback;
            }
            impactCallback = null;
            if (callback != null)
            {
                callback();
            }
        }

        #region common
        /// <summary>
        /// 揺れ停止
        /// </summary>
        private void StopAllShake()
        {
            StopShake();
            StopImpactShake();
        }
        #endregion
#endregion
    }
}
