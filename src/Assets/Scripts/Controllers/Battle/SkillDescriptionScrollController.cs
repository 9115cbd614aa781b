/*
 * Scrolls a skill description Text sideways, like a ticker, when it is wider than this object's
 * rect. The Text sits inside the ScrollRect's content. Each frame the content moves left by
 * scrollSpeed times the battle TimeManager's delta time. Once the content has passed its full text
 * width left of the start, it jumps back to the right edge.
 */
using UnityEngine;
using Selririx.Framework;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Battle
{

    /// <summary>
    /// 説明部分のテキストスクロールの処理.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class SkillDescriptionScrollController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Scroll speed.
        /// </summary>
        public float scrollSpeed;

        /// <summary>
        /// Scroll rect.
        /// </summary>
        private ScrollRect scrollRect;

        /// <summary>
        /// Content rect transform.
        /// </summary>
        private RectTransform contentRectTransform;

        /// <summary>
        /// Default position.
        /// </summary>
        private Vector3 defaultPosition;

        void Start()
        {
            scrollRect = GetComponent<ScrollRect>();
            contentRectTransform = scrollRect.content;
            // The starting local position is saved so the wrap-around can be measured from it.
            defaultPosition = contentRectTransform.localPosition;
            scrollRect.content.transform.localPosition = new Vector3(defaultPosition.x, defaultPosition.y, defaultPosition.z);
        }

        void Update()
        {
            var ctext = scrollRect.content.GetComponent<Text>();
            // Text that fits within this object's width is left still.
            if (ctext.preferredWidth > rectTransform.rect.width)
            {
                //コンテンツの長さが十分にある
                var move = scrollSpeed * SceneSelririxMonoBehaviour<TimeManager>.Instance.DeltaTime;
                // cpos is read before the move, so the wrap check below uses last frame's
                // position.
                var cpos = contentRectTransform.localPosition;
                var finalpos = new Vector3(cpos.x - move, cpos.y, cpos.z);
                scrollRect.content.transform.localPosition = finalpos;

                // For example, with the start at x 0, a width of 200 and text 500 wide, the
                // content jumps to x 200 once it is left of -500, and then scrolls in again from
                // the right.
                if (cpos.x < defaultPosition.x - ctext.preferredWidth)
                {
                    scrollRect.content.transform.localPosition = new Vector3(defaultPosition.x + rectTransform.rect.width, defaultPosition.y, defaultPosition.z);
                }

            }
        }
    }
}
