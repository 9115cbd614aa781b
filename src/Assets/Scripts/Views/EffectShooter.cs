/*
 * Moves a projectile effect from a point in the effect camera's view toward a target: Initialize
 * places the object at shootViewport and computes the impact point, and Shoot plays the flight
 * particles and starts a linear iTween move that calls Impact on arrival. Impact stops the flight
 * particles and plays the impact particles unless isImpactPlaying was cleared, as
 * EffectMultiShooter does for its shooters.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UnityEngine;
using System.Collections;

namespace Selririx.Moefan.Views
{
    /// <summary>
    /// 任意の位置に飛ばすエフェクトクラス
    /// </summary>
    public class EffectShooter : AbstractShooter
    {
        /// <summary>
        /// 飛距離エフェクト
        /// </summary>
        public ParticleSystem shootParticle;

        /// <summary>
        /// 着弾エフェクト
        /// </summary>
        public ParticleSystem impactParticle;

        /// <summary>
        /// 飛距離エフェクトの表示位置。
        /// 0.0f～1.0f
        /// </summary>
        public Vector3 shootViewport = new Vector3(0.9f, 0.9f, 0.4f);

        /// <summary>
        /// 飛ぶ時間
        /// </summary>
        public float shootTime = 0.8f;

        /// <summary>
        /// 飛距離エフェクトの進行割合。0.1f ~ 0.9f
        /// </summary>
        public float impactPositionRatio = 0.4f;

        /// <summary>
        /// 着弾エフェクトをマルチ設定で鳴らすかどうか
        /// </summary>
        public bool isImpactPlaying = true;

        /// <summary>
        /// 着弾位置
        /// </summary>
        protected Vector3 impactPosition;

        /// <summary>
        /// 飛ばすターゲットの位置を指定する。初期化
        /// </summary>
        public override void Initialize(Vector3 targetPosition)
        {
            this.SetShootPosition();
            this.SetImpactPosition(targetPosition);
        }

        /// <summary>
        /// Same calculation as in EffectMultiShooter: a ratio of 0.4 places the impact 40% of the
        /// way from the camera to the camera-relative target.
        /// </summary>
        protected void SetImpactPosition(Vector3 targetPosition)
        {
            Vector3 startPosition = SceneSelririxMonoBehaviour<EffectAdditive3DCameraManager>.Instance.GetCamera().transform.position;
            Vector3 endPosition = new Vector3(targetPosition.x + startPosition.x, targetPosition.y + startPosition.y, targetPosition.z);

            Vector3 distance = endPosition - startPosition;
            distance *= this.impactPositionRatio;

            this.impactPosition = startPosition + distance;
        }

        /// <summary>
        /// ViewportToWorldPoint reads x and y as 0 to 1 across the camera view and z as world
        /// distance in front of the camera, so the default (0.9, 0.9, 0.4) starts near the top
        /// right, 0.4 units out.
        /// </summary>
        protected void SetShootPosition()
        {
            // ビューポートで測定する。
            base.transform.position = SceneSelririxMonoBehaviour<EffectAdditive3DCameraManager>.Instance.GetCamera().ViewportToWorldPoint(shootViewport);
        }

        /// <summary>
        /// 飛ばす。
        /// </summary>
        public override IEnumerator Shoot()
        {
            this.shootParticle.Play();
            iTween.MoveTo(base.gameObject, iTween.Hash(
                "position", this.impactPosition,
                "time", this.shootTime,
                "easetype", iTween.EaseType.linear,
                "oncompletetarget", base.gameObject,
                "oncomplete", "Impact"
            ));
            // Yields once and returns, so a caller waiting on Shoot does not wait for the flight;
            // Impact runs later from iTween's oncomplete message on this object.
            yield return null;
        }

        private void Impact()
        {
            this.shootParticle.Stop();
            if (this.isImpactPlaying)
            {
                this.impactParticle.Play();
            }
        }
    }
}
