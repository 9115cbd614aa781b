/*
 * Once at Start, sets the playback speed of this object's particle system and of those under it to
 * speed; later changes to speed are not applied.
 */
namespace Selririx.Moefan.Utils
{
    using UnityEngine;
    using Selririx.Framework;

    [RequireComponent(typeof(ParticleSystem))]
    public class ChangeParticlePlaybackSpeed : SelririxMonoBehaviour
    {
        public float speed = 1.0f;

        private void Start()
        {
            ParticleSystem particle = GetComponent<ParticleSystem>();
            particle.playbackSpeed = speed;

            ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in particles)
            {
                p.playbackSpeed = speed;
            }
        }
    }
}
