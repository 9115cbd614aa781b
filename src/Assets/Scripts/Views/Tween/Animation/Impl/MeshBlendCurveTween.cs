/*
 * Writes each curve value to the _Blend float of the target renderer's material.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class MeshBlendCurveTween : AbstractCurveTween
    {
        protected override void ApplyAnimation(float curveValue)
        {
            target.GetComponent<Renderer>().material.SetFloat("_Blend", curveValue);
        }
    }
}
