/*
 * Lets the user pan and pinch-zoom a target object with touches. Once Initialize has reset the
 * target to scale (1, 1) and its start position, OnGUI runs Drag for exactly one touch and
 * PinchInOut for two or more. Drag moves the target by the finger's world-space travel, and
 * pinching scales both axes between 1 and the configured maxima. Both routes place the target
 * through MoveTo, which clamps it to a region that grows with the current scale. A pinch clears
 * canDrag so that a later one-finger drag re-anchors; Finalize, also run on destroy, restores
 * scale and position.
 */
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views.UI;
using UnityEngine;

namespace Selririx.Moefan.Views.Touch
{
    public class PinchViewer : SelririxMonoBehaviour
    {
        public Camera camera;

        public GameObject target;

        public bool autoStart;

        /// <summary>
        /// initPositionX and initPositionY are never assigned, so the reset local position is (0,
        /// 0) with z kept.
        /// </summary>
        private float initPositionX;

        private float initPositionY;

        public float maxScaleX = 2.0f;

        public float maxScaleY = 2.0f;

        private float minScaleX = 1.0f;

        private float minScaleY = 1.0f;

        public float speedScale = 1.0f;

        /// <summary>
        /// Finger distance in pixels at the last pinch step. It stays -1 until a second touch
        /// begins, which keeps PinchInOut from scaling before it has a baseline.
        /// </summary>
        private float prevLength = -1;

        private float screenHeight;

        private float screenWidth;

        /// <summary>
        /// World position after the reset; MoveTo's bounds and the pinch repositioning are both
        /// measured from it.
        /// </summary>
        private Vector3 initPosition;

        private Vector3 touchStartWorldPosition;

        private Vector3 touchStartTargetWorldPosition;

        private Vector3 touchStartTargetLocalScale;

        private bool canDrag;

        private bool initialized;

        void Start()
        {
            if (autoStart)
            {
                this.Initialize();
            }
        }

        void OnDestroy()
        {
            this.Finalize();
        }

        void OnGUI()
        {
            if (this.initialized)
            {
                Drag();
                PinchInOut();
            }
        }

        public void Initialize()
        {
            if (this.initialized)
            {
                return;
            }

            screenHeight = Screen.height;
            // Screen size is read once here, so later resolution changes do not affect MoveTo or
            // the pinch speed.
            screenWidth = Screen.width;

            // Without a target nothing is reset and initialized stays false, so OnGUI never
            // handles touches.
            if (target != null)
            {
                InitializeScale();
                InitializePosition();
                this.initialized = true;
            }
        }

        public void Finalize()
        {
            if (this.initialized)
            {
                InitializeScale();
                InitializePosition();
                this.initialized = false;
            }
        }

        private void InitializeScale()
        {
            target.transform.localScale = new Vector3(this.minScaleX, this.minScaleY, 1.0f);
        }

        private void InitializePosition()
        {
            target.transform.localPosition = new Vector3(this.initPositionX, this.initPositionY,  target.transform.localPosition.z);
            this.initPosition = target.transform.position;
        }

        /// <summary>
        /// Resolves the camera once, in this order: an assigned camera, then the object tagged
        /// MenuCamera, then Camera.main. The result is cached in camera.
        /// </summary>
        private Camera GetCamera()
        {
            if (camera == null)
            {
                GameObject cameraObject = GameObject.FindGameObjectWithTag("MenuCamera");
                if (cameraObject == null)
                {
                    camera = Camera.main;
                }
                else
                {
                    camera = cameraObject.GetComponent<Camera>();
                }
            }
            return camera;
        }

        private void Drag()
        {
            if (UnityEngine.Input.touchCount != 1)
            {
                return;
            }

            UnityEngine.Touch touch = UnityEngine.Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                touchStartWorldPosition = GetCamera().ScreenToWorldPoint(touch.position);
                touchStartTargetWorldPosition = target.transform.position;

                this.canDrag = true;
            }
            else if (touch.phase == TouchPhase.Moved)
            {
                if (this.canDrag == true)
                {
                    Vector3 touchWorldPoint = GetCamera().ScreenToWorldPoint(touch.position);

                    Vector3 sub = touchWorldPoint - touchStartWorldPosition;

                    // New position is the target's start position plus the finger's world-space
                    // travel since the anchor.
                    this.MoveTo((Vector2)(touchStartTargetWorldPosition + sub));
                }
                else
                {
                    // Reached on the first move after a pinch cleared canDrag. Only the anchors
                    // are recorded here, so the target does not jump to where the remaining finger
                    // is.
                    touchStartWorldPosition = GetCamera().ScreenToWorldPoint(touch.position);
                    touchStartTargetWorldPosition = target.transform.position;

                    this.canDrag = true;
                }
            }
        }

        /// <summary>
        /// direction is a world position. Example: on a 1080-pixel-wide screen at scale 1.5,
        /// movableX is 540 * 0.5 = 270, so x is clamped between the world points of screen x 270
        /// and 810, each offset by initPosition. At scale 1 both bounds meet and the target cannot
        /// move.
        /// </summary>
        private void MoveTo(Vector2 direction)
        {
            if (target == null)
            {
                return;
            }

            float centerPointX = screenWidth / 2f;
            float centerPointY = screenHeight / 2f;

            float movableX = centerPointX * (target.transform.localScale.x - 1);
            float movableY = centerPointY * (target.transform.localScale.y - 1);

            Vector2 topLeftWorld = GetCamera().ScreenToWorldPoint(new Vector2(centerPointX - movableX, centerPointY - movableY)) + this.initPosition;
            Vector2 bottomRightWorld = GetCamera().ScreenToWorldPoint(new Vector2(centerPointX + movableX, centerPointY + movableY)) + this.initPosition;

            direction.x = Mathf.Clamp(direction.x, topLeftWorld.x, bottomRightWorld.x);
            direction.y = Mathf.Clamp(direction.y, topLeftWorld.y, bottomRightWorld.y);

            // z always returns to the reset depth.
            Vector3 position = new Vector3(direction.x, direction.y, this.initPosition.z);

            target.transform.position = position;
        }

        private void PinchInOut()
        {
            if (UnityEngine.Input.touchCount < 2)
            {
                return;
            }

            UnityEngine.Touch touch0 = UnityEngine.Input.GetTouch(0);
            UnityEngine.Touch touch1 = UnityEngine.Input.GetTouch(1);

            // Only the second finger's Began starts a pinch. Drag is cancelled, and the finger
            // distance, position and scale at this moment become the baselines.
            if (touch1.phase == TouchPhase.Began)
            {
                this.canDrag = false;
                this.prevLength = Vector2.Distance(touch0.position, touch1.position);

                this.touchStartTargetWorldPosition = target.transform.position;
                this.touchStartTargetLocalScale = target.transform.localScale;
            }
            else if (touch0.phase == TouchPhase.Moved && touch1.phase == TouchPhase.Moved)
            {
                float length = Vector2.Distance(touch0.position, touch1.position);

                if (prevLength > 0)
                {
                    float diff = length - prevLength;


                    // Change in finger distance as a fraction of screen width. Example: fingers
                    // spreading 108 px on a 1080 px screen with speedScale 1 add 0.1, taking scale
                    // 1.2 to 1.3, never above the max or below 1.
                    float coeff = diff / this.screenWidth * this.speedScale;

                    Vector3 localScale = target.transform.localScale;

                    float scaleX = Mathf.Max(Mathf.Min(localScale.x + coeff, this.maxScaleX), this.minScaleX);
                    float scaleY = Mathf.Max(Mathf.Min(localScale.y + coeff, this.maxScaleY), this.minScaleY);

                    Vector3 newLocalScale = new Vector3(scaleX, scaleY, localScale.z);

                    target.transform.localScale = newLocalScale;

                    // 拡大比率
                    float prozentageScaleX = this.touchStartTargetLocalScale.x - minScaleX;

                    float scaledX = target.transform.localScale.x - minScaleX;

                    // Applies the ratio of current to starting zoom above 1 to the offset the
                    // target had from initPosition. Example: starting at scale 2 with offset (100,
                    // 0), shrinking to 1.5 gives ratio 0.5 and offset (50, 0). Skipped when the
                    // pinch began at scale 1, where the ratio would divide by zero; only the x
                    // scale drives both axes.
                    if (prozentageScaleX > 0)
                    {
                        float prozentageScale = scaledX / prozentageScaleX;
                        Vector3 diffPosition = this.touchStartTargetWorldPosition - this.initPosition;
                        Vector2 newPosition = new Vector2(diffPosition.x * prozentageScale + this.initPosition.x, diffPosition.y * prozentageScale + this.initPosition.y);

                        this.MoveTo(newPosition);
                    }
                }
                prevLength = length;
            }
        }
    }
}
