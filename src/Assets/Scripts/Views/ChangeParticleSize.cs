/*
 * Once in Start, multiplies the start size of every particle system on this object and its active
 * children by scale, so a scale of 0.5 turns a start size of 2 into 1.
 */
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Views
{
    /// <summary>
    /// パーティクルのサイズを変動させる
    /// </summary>
    public class ChangeParticleSize : SelririxMonoBehaviour
    {
        public float scale = 1.00f;

        private void Start()
        {
            ParticleSystem[] avatarParticles = base.GetComponentsInChildren<ParticleSystem>();

            for(int i = 0; i < avatarParticles.Length; i++)
            {
                this.Change(avatarParticles[i]);
            }
        }

        private void Change(ParticleSystem s)
        {
            s.startSize = s.startSize * this.scale;
        }
    }
}
