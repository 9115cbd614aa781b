using Selririx.Framework;
using System.Collections;
using UnityEngine;

namespace Selririx.Moefan.Views
{
    /// <summary>
    /// 飛ばすものの基底クラス
    /// </summary>
    public abstract class AbstractShooter : SelririxMonoBehaviour
    {
        /// <summary>
        /// 飛ばすターゲットの位置を指定して初期化する。
        /// </summary>
        public abstract void Initialize(Vector3 targetPosition);

        /// <summary>
        /// 飛ばす。
        /// </summary>
        public abstract IEnumerator Shoot();
    }
}
