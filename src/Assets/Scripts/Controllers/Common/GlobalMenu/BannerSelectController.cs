/*
 * Raises onSelect on pointer release only when the release point is within dragThreshold of the
 * press point, so a swipe across the banners does not count as a tap.
 */
using Selririx.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    public class BannerSelectController : SelririxMonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private Vector2 pointerDownPosition;
        /// <summary>
        /// Measured in screen pixels, the units of PointerEventData.position.
        /// </summary>
        public float dragThreshold = 0.05f;

        [SerializeField]
        public UnityEvent onSelect = new UnityEvent();

        public void OnPointerDown(PointerEventData eventData)
        {
            pointerDownPosition = eventData.position;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            var gap = (pointerDownPosition - eventData.position).magnitude;
            if(gap < dragThreshold)
                onSelect.Invoke();
        }
    }
}
