/*
 * Both helpers parent with worldPositionStays false by default, so the child keeps its local
 * position, rotation and scale rather than its world ones.
 */
namespace Selririx.Moefan.Utils.Extensions
{
    using UnityEngine;

    public static class TransformExtensions
    {
        /// <summary>
        /// 子オブジェクトを作る
        /// </summary>
        public static GameObject CreateChild(this Transform parent)
        {
            GameObject child = new GameObject();
            child.transform.SetParent(parent, false);
            return child;
        }

        public static void AppendChild(this Transform parent, Transform child, bool worldPositionStays = false)
        {
            child.SetParent(parent, worldPositionStays);
        }
    }
}
