/*
 * Places a frame over a target RectTransform, copying its pivot, scaled size and x/y position,
 * then pads it evenly by adjustedSize and can make it blink. Close destroys the frame, which also
 * ends any blink coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Tutorial
{

    public class EmphaticFrameController : SelririxMonoBehaviour
    {
        public new Camera camera;
        public RectTransform frameRect;
        public Vector2 adjustedSize;
        public Image frameImage;

        public void Show(RectTransform targetRect, bool useFlashAnimation = false)
        {
            this.frameRect.pivot = targetRect.pivot;
            // The target's size in world units is divided by the frame's lossy scale: width 100 at
            // scale 2, under a frame at scale 0.5, becomes 400.
            this.frameRect.sizeDelta = new Vector2((targetRect.sizeDelta.x * targetRect.transform.lossyScale.x) / frameRect.transform.lossyScale.x,
                (targetRect.sizeDelta.y * targetRect.transform.lossyScale.y) / frameRect.transform.lossyScale.y);
            this.frameRect.transform.position = new Vector3(targetRect.transform.position.x, targetRect.transform.position.y, this.transform.position.z);

            frameRect.sizeDelta = new Vector2(frameRect.sizeDelta.x + adjustedSize.x,
                frameRect.sizeDelta.y + adjustedSize.y);

            // Shifting by adjustedSize times (pivot − 0.5) splits the padding: with pivot.x 0 and
            // adjustedSize.x 20, the width grows 20 rightward and the −10 shift leaves 10 per
            // side.
            frameRect.localPosition = new Vector3(frameRect.localPosition.x + (adjustedSize.x * (frameRect.pivot.x - 0.5f)),
                frameRect.localPosition.y + (adjustedSize.y * (frameRect.pivot.y - 0.5f)), frameRect.localPosition.z);

            if (useFlashAnimation)
            {
                StartCoroutine(FlashAnimation());
            }
        }

        public void Close()
        {
            Destroy(gameObject);
        }

        private IEnumerator FlashAnimation()
        {
            // Toggles every 0.5 seconds with no exit, until the object is destroyed or the
            // coroutine is stopped.
            while (true)
            {
                this.frameImage.enabled = !this.frameImage.enabled;
                yield return new WaitForSeconds(0.5f);
            }
        }

        public void SetCameraPosition(Vector3 position)
        {
            this.camera.transform.position = position;
        }

        public void SetCameraDepth(float depth)
        {
            camera.depth = depth;
        }
    }
}
