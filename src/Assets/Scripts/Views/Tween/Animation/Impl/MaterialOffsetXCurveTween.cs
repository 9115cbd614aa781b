/*
 * Sets the x texture offset of the target renderer's _MainTex to each curve value, with y held at
 * 0.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class MaterialOffsetXCurveTween : AbstractCurveTween
    {
        protected override void ApplyAnimation(float curveValue)
        {
            target.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(curveValue, 0f));
        }
    }
}
