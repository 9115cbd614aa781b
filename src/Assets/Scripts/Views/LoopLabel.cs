/*
 * Start records the anchored position, and Update offsets it to the right in proportion to elapsed
 * time modulo loopSeconds.
 */
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Views
{
    /// <summary>
    /// isAnimated の間、ラベルを横に流し続ける (loopSeconds 秒で distance 動いて元の位置に戻る).
    /// </summary>
    public class LoopLabel : SelririxMonoBehaviour
    {
        public bool isAnimated;
        public float loopSeconds = 1f;
        public float distance = 100f;

        private Vector2 origin;
        private float time;

        private void Start()
        {
            origin = rectTransform.anchoredPosition;
        }

        private void Update()
        {
            if (!isAnimated)
            {
                // Returning early resets neither the position nor time, so resuming continues from
                // the same phase.
                return;
            }
            // The modulo wraps time so the offset snaps back to zero. With loopSeconds 1, distance
            // 100 and time 0.5, the offset is 50 units.
            time = (time + Time.deltaTime) % loopSeconds;
            rectTransform.anchoredPosition = origin + new Vector2(distance * time / loopSeconds, 0f);
        }
    }
}
