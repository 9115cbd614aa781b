/*
 * Extension form of EffectUtils.Exec, so a coroutine can be turned into an Effect with
 * routine.Exec().
 */
using System.Collections;

namespace Selririx.Moefan.Views.Battle
{
    /// <summary>
    /// コルーチンをエフェクトにする (EffectUtils.Exec と同じ)
    /// </summary>
    public static class EffectExtensions
    {
        public static Effect Exec(this IEnumerator e)
        {
            return EffectUtils.Exec(e);
        }
    }
}
