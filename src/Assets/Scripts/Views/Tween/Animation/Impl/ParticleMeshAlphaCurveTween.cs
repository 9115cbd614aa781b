/*
 * Sets the alpha of _TintColor on the material of the renderer reached through the target's
 * ParticleSystem to each curve value, keeping the color channels.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class ParticleMeshAlphaCurveTween : AbstractCurveTween
    {
        protected override void ApplyAnimation(float curveValue)
        {
            Color color = target.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.GetColor("_TintColor");
            color.a = curveValue;
            target.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetColor("_TintColor", color);
        }
    }
}
