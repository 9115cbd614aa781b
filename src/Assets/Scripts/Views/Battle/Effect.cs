using System.Collections;

namespace Selririx.Moefan.Views.Battle
{
    /// <summary>
    /// バトルの演出 1 つ分. Execute をコルーチンとして動かし、終わると IsFinished が true になる.
    /// </summary>
    public interface Effect
    {
        /// <summary>
        /// Callers run this as a coroutine and pass on whatever it yields.
        /// </summary>
        IEnumerator Execute();

        bool IsFinished();
    }
}
