/*
 * Small GameObject helpers that act on the object's own transform or components: creating or
 * attaching children, showing or hiding its renderer, and finding a component by predicate.
 */
namespace Selririx.Moefan.Utils.Extensions
{
    using System;
    using UnityEngine;

    public static class GameObjectExtensions
    {
        /// <summary>
        /// 子オブジェクトを作る
        /// </summary>
        public static GameObject CreateChild(this GameObject parent)
        {
            return parent.transform.CreateChild();
        }

        /// <summary>
        /// 表示・非表示
        /// 子ゲームオブジェクトの表示は関係なく
        /// </summary>
        public static void SetVisible(this GameObject t, bool visible)
        {
            // Only the Renderer on this object is toggled; child renderers keep their state, and
            // an object without a Renderer is left unchanged.
            if (t.GetComponent<Renderer>() != null)
            {
                t.GetComponent<Renderer>().enabled = visible;
            }
        }

        public static void AppendChild(this GameObject parent, GameObject child, bool worldPositionStays = false)
        {
            // With the default false, the child keeps its local position, rotation and scale
            // relative to the new parent rather than its world placement.
            child.transform.SetParent(parent.transform, worldPositionStays);
        }

        public static T FindComponent<T>(this GameObject o, Func<T, bool> func)
            where T : Component
        {
            T[] components = o.GetComponents<T>();
            foreach (T component in components)
            {
                if (func(component))
                {
                    return component;
                }
            }
            // When no component of type T passes func, the result is null.
            return default(T);
        }
    }
}
