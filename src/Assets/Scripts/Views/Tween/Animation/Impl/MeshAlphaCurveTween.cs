/*
 * Sets the alpha of the target renderer material's _TintColor to each curve value, keeping its
 * red, green and blue.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class MeshAlphaCurveTween : AbstractCurveTween
    {
        protected override void ApplyAnimation(float curveValue)
        {
            Color color = target.GetComponent<Renderer>().material.GetColor("_TintColor");
            color.a = curveValue;
            target.GetComponent<Renderer>().material.SetColor("_TintColor", color);
        }
    }
}
