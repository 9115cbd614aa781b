/*
 * Replaces GraphicRaycaster's sort order priority with the inspector value priority, so the
 * ordering of this canvas's hits against other raycasters can be set per canvas.
 */
namespace Selririx.Moefan.Utils
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    [AddComponentMenu("Event/CustomGraphic Raycaster")]
    [RequireComponent(typeof(Canvas))]
    public class CustomGraphicRaycaster : GraphicRaycaster
    {
        /// <summary>
        /// モデルとUIどちらを先に検出するか  UIをカメラレンダーしている場合は負　
        /// </summary>
        public int priority = 0;

        public override int sortOrderPriority
        {
            get
            {
                return priority;
            }
        }
    }
}
