/*
 * Creates the concrete effect objects behind the Effect interface; each call returns a new object,
 * so groups never share lists.
 */
using Selririx.Moefan.Utils.Extensions;
using System.Collections;
using System.Collections.Generic;

namespace Selririx.Moefan.Views.Battle
{
    /// <summary>
    /// エフェクトクラスを作成するためのユーティリティクラス
    /// Seq: 再生時にエフェクトを指定した順に再生する (逐次)
    /// Sync: 再生時にエフェクトをすべて再生する (同期)
    /// Exec: (IEnumeratorを指定) 任意のコードを実行
    /// </summary>
    public class EffectUtils
    {
        private static List<Effect> ListEffects(params Effect[] effects)
        {
            // The arguments are copied to a new list and filtered with a not-null test before
            // being handed to the group.
            return new List<Effect>(effects).Filter(e => e != null);
        }

        public static Effect Exec(IEnumerator e)
        {
            return new DefaultEffect(e);
        }

        public static SequentialEffect Seq()
        {
            return new SequentialEffect();
        }

        public static SequentialEffect Seq(params Effect[] effects)
        {
            return new SequentialEffect(ListEffects(effects));
        }

        /// <summary>
        /// An empty group comes back with its own fresh list, ready for Add.
        /// </summary>
        public static ParallelEffect Sync()
        {
            return new ParallelEffect();
        }

        public static ParallelEffect Sync(params Effect[] effects)
        {
            return new ParallelEffect(ListEffects(effects));
        }

        /// <summary>
        /// Wait uses WaitEffect, which counts TimeManager's DeltaTime rather than Unity's
        /// Time.deltaTime.
        /// </summary>
        public static Effect Wait(float second)
        {
            return new WaitEffect(second);
        }
    }
}
