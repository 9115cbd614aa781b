/*
 * Fires several projectile effects at one target and ends with one shared impact. Initialize
 * creates one EffectShooter child per MultiShooterSetting, gives it the setting's start viewport
 * and this object's impact ratio, and lets it compute its own impact point; Shoot then launches
 * the shooters one at a time with each setting's delay in between, turns off their own impacts,
 * and spawns impactPrefab at the impact point. Initialize has to run before Shoot, since the
 * shooters exist only after it.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Selririx.Moefan.Views
{
    /// <summary>
    /// 飛ばす設定。
    /// </summary>
    [System.Serializable]
    public class MultiShooterSetting
    {
        /// <summary>
        /// 飛距離エフェクトのプレハブ
        /// </summary>
        [SerializeField]
        public GameObject shoot;
        /// <summary>
        /// 飛んでいくのにかかる時間
        /// </summary>
        [SerializeField]
        public float shootTime = 0.0f;
        /// <summary>
        /// エフェクトが飛んでいくディレイ
        /// </summary>
        [SerializeField]
        public float delay = 0.0f;
        /// <summary>
        /// 飛ばし始める位置。
        /// </summary>
        [SerializeField]
        public Vector3 shootPotition;
    }

    public class EffectMultiShooter : AbstractShooter
    {
        /// <summary>
        /// 飛距離エフェクトのプレハブ
        /// </summary>
        [SerializeField]
        public GameObject impactPrefab;

        /// <summary>
        /// 飛ばすターゲットの位置
        /// </summary>
        [System.NonSerialized]
        private Vector3 targetPosition;

        /// <summary>
        /// 着弾位置
        /// </summary>
        [System.NonSerialized]
        private Vector3 impactPosition;

        /// <summary>
        /// エフェクトの設定。
        /// </summary>
        [SerializeField]
        public List<MultiShooterSetting> shooterSettings = new List<MultiShooterSetting>();

        /// <summary>
        /// 飛距離エフェクトの進行割合。0.1f ~ 0.9f
        /// </summary>
        [SerializeField]
        public float impactPositionRatio = 0.4f;
        
        /// <summary>
        /// Pairs each created shooter with the setting it came from so Shoot can read that
        /// setting's shootTime and delay; it grows with every Initialize call.
        /// </summary>
        [System.NonSerialized]
        private Dictionary<EffectShooter, MultiShooterSetting> effectShooters = new Dictionary<EffectShooter, MultiShooterSetting>();

        public override void Initialize(Vector3 targetPosition)
        {
            this.targetPosition = targetPosition;

            for (int i = 0; i < this.shooterSettings.Count; i++)
            {
                // Unity's overloaded == makes a destroyed component compare equal to null, so
                // creation is skipped once this object is gone.
                if (this == null || transform == null)
                {
                    continue;
                }
                MultiShooterSetting setting = this.shooterSettings[i];
                GameObject effectShooterObject = base.InstantiateAsChild(setting.shoot);
                EffectShooter effectShooter = effectShooterObject.GetComponent<EffectShooter>();
                effectShooter.shootViewport = setting.shootPotition;
                // Copied before the shooter's Initialize, so each shooter computes the same impact
                // point that SetImpactPosition below gives for the same target.
                effectShooter.impactPositionRatio = this.impactPositionRatio;
                effectShooter.Initialize(this.targetPosition);

                this.effectShooters.Add(effectShooter, setting);
            }
        }

        public override IEnumerator Shoot()
        {
            foreach (EffectShooter shooter in this.effectShooters.Keys)
            {
                if (this == null || transform == null)
                {
                    yield break;
                }

                MultiShooterSetting setting = null;
                this.effectShooters.TryGetValue(shooter, out setting);

                // Turns off each shooter's own impact particle so only the shared impactPrefab
                // shows.
                shooter.isImpactPlaying = false;
                shooter.shootTime = setting.shootTime;
                // Started on this component, so the shooter's coroutine ends if this object is
                // destroyed or deactivated.
                base.StartCoroutine(shooter.Shoot());

                yield return new WaitForSeconds(setting.delay);
            }

            if (this == null || transform == null)
            {
                yield break;
            }

            // 弾が飛んで行って弾けたらエフェクト
            GameObject impactObject = base.InstantiateAsChild(this.impactPrefab);
            // The impact appears once the last setting's delay has elapsed, independent of any
            // shooter's shootTime.
            this.SetImpactPosition(this.targetPosition);
            impactObject.transform.position = this.impactPosition;
            // Only the first ParticleSystem found in the impact object's hierarchy is played.
            impactObject.GetComponentInChildren<ParticleSystem>().Play();
        }

        /// <summary>
        /// The endpoint adds the camera's x and y to the target, so distance is (target.x,
        /// target.y, target.z - camera.z); with the camera at (0,0,-10), target (2,4,0) and ratio
        /// 0.4 this gives (0.8,1.6,4) and an impact point of (0.8,1.6,-6).
        /// </summary>
        protected void SetImpactPosition(Vector3 targetPosition)
        {
            Vector3 startPosition = SceneSelririxMonoBehaviour<EffectAdditive3DCameraManager>.Instance.GetCamera().transform.position;
            Vector3 endPosition = new Vector3(targetPosition.x + startPosition.x, targetPosition.y + startPosition.y, targetPosition.z);

            Vector3 distance = endPosition - startPosition;
            distance *= this.impactPositionRatio;

            this.impactPosition = startPosition + distance;
        }
    }
}
