/*
 * Lays out a horizontal carousel of SwiperCell children. Initialize waits until the canvas has a
 * width, then adds and configures a SwipeControl with the cell size, the cell count and the drag
 * area. Each OnGUI pass reads the SwipeControl's smoothValue to place every cell along x,
 * optionally enlarges cells near the current position, and reorders siblings so the nearest cell
 * is drawn on top. Cells must be registered with AddChild before initialization, because the cell
 * count and the sorting copy are taken then. The static lock counter shared by all instances and
 * ControlEnabled both pause that pass, and onChange fires whenever the front cell changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Views.Swipe
{
    public class Swiper : SelririxMonoBehaviour
    {
        public Canvas canvas;
        public RectTransform dragRectTransform;
        public RectTransform leftSwitchRectTransform;
        public RectTransform rightSwitchRectTransform;
        public int startValue;
        public int numberOfImagesVisibleLeft = 1;
        public int numberOfImagesVisibleRight = 1;
        public int distanceBetweenImages;
        public bool autoPlay;
        public float autoPlayIntervalSeconds = 1.5f;
        public bool autoInit = true;
        public float addScaleMax = 0.2f;
        public float scaleRange = 1.0f;
        public bool scalable;
        public GameObject curtain;
        public float inertia = 1.0f;
        public float moveCorrection = 1.0f;
        public float dragThreshold = 25.0f;
        private Action<SwiperCell, SwiperCell> onChange;

        private float aspect;
        private List<SwiperCell> children = new List<SwiperCell>();
        private SwipeControl swipeControl;
        private Rect imageRect;
        private Vector2 viewMatrixPosition;
        private bool initialized;
        private float padding;
        private List<SwiperCell> childrenSortingList;
        private SwiperCell lastSwiperCell;
        private RectTransform canvasRect;
        private bool hasPrev;
        private bool hasNext;
        /// <summary>
        /// Shared by every Swiper, and while it is above zero no instance updates its layout in
        /// OnGUI. AddRock and RemoveRock must be paired; any count of zero or below counts as
        /// unlocked.
        /// </summary>
        private static int RootControlRockCount = 0;

        private bool controlEnabled = true;

        public static void AddRock()
        {
            RootControlRockCount++;
        }

        public static void RemoveRock()
        {
            RootControlRockCount--;
        }

        /// <summary>
        /// Before initialization only the local flag changes, and ExecuteInitialize does not pass
        /// it on to the new SwipeControl. OnGUI checks the local flag either way.
        /// </summary>
        public bool ControlEnabled
        {
            set 
            {
                controlEnabled = value;
                if (swipeControl != null)
                {
                    swipeControl.controlEnabled = value;
                }
            }
        }

        public Action<SwiperCell, SwiperCell> OnChange 
        {
            get
            {
                return this.onChange;
            }
            set
            {
                this.onChange = value;
            }
        }

        void Awake()
        {
        }

        void Start()
        {
            if (this.autoInit)
            {
                this.Initialize();
            }
        }

        public void Initialize()
        {
            if (this.initialized)
            {
                return;
            }

            this.StartCoroutine(InitializeCoroutine());
        }

        /// <summary>
        /// Stops AutoPlay and any pending initialization, discards the old SwipeControl and
        /// rebuilds at once. Unlike Initialize it does not wait for a non-zero canvas width, so the
        /// canvas must already be laid out.
        /// </summary>
        public void Reset()
        {
            this.StopAllCoroutines();
            if (this.swipeControl != null)
            {
                Destroy(this.swipeControl);
            }
            this.ExecuteInitialize();
        }

        /// <summary>
        /// List order sets each cell's index. A cell added after initialization is still placed by
        /// OnGUI, but it is outside the sorting copy and beyond the SwipeControl's maxValue.
        /// </summary>
        public void AddChild(SwiperCell cell)
        {
            this.children.Add(cell);
        }

        IEnumerator InitializeCoroutine()
        {
            if (this.canvasRect == null)
            {
                this.canvasRect = this.canvas.GetComponent<RectTransform>();
            }

            // Waits until the canvas has been laid out, because GetAspect divides by this width.
            while (this.canvasRect.rect.width == 0)
            {
                yield return new WaitForEndOfFrame();
            }
            this.ExecuteInitialize();
        }


        private void ExecuteInitialize()
        {

            this.swipeControl = gameObject.AddComponent<SwipeControl>();
            this.swipeControl.inertia = inertia;
            this.swipeControl.moveCorrection = moveCorrection;
            this.swipeControl.dragThreshold = dragThreshold;
            this.swipeControl.startValue = startValue;
            this.swipeControl.skipAutoSetup = true;

            // Converts canvas units to screen pixels, so the cell size, the drag area and the
            // padding are all scaled by it before the SwipeControl gets them.
            this.aspect = GetAspect();

            this.padding = this.distanceBetweenImages * this.aspect;
            childrenSortingList = new List<SwiperCell>(this.children);
            RectTransform transform = this.rectTransform;
            if (this.dragRectTransform != null)
            {
                transform = this.dragRectTransform;
            }

            // 1コマのサイズ、矩形
            Vector2 size = this.children[0].rectTransform.rect.size * this.aspect;
            // Rect centred on the origin. children[0] throws if no cell was added, and its size is
            // used as the spacing for every cell.
            imageRect = new Rect(-size.x * 0.5f, -size.y * 0.5f, size.x, size.y);

            Vector2 size2 = transform.rect.size * this.aspect;
            Rect mouseRect = new Rect(-size2.x * 0.5f, -size2.y * 0.5f, size2.x, size2.y);

            // partWidth is one cell's width in pixels without padding, while OnGUI spaces cells by
            // width plus padding.
            this.swipeControl.partWidth = size.x;
            this.swipeControl.maxValue = this.children.Count - 1;
            this.swipeControl.SetMouseRect(mouseRect);
            this.swipeControl.Setup();

            // Edge rects are set only when both switch areas are assigned.
            if (this.leftSwitchRectTransform != null && this.rightSwitchRectTransform != null)
            {
                var leftRect = GetRelativeRect(this.leftSwitchRectTransform, transform);
                var rightRrect = GetRelativeRect(this.rightSwitchRectTransform, transform);
                this.swipeControl.SetEdgeRects(leftRect, rightRrect);
            }

            Vector3 dragScreenPosition = this.canvas.worldCamera.WorldToScreenPoint(transform.position);
            // Flips y from the bottom-left screen origin to the top-left origin of GUI
            // coordinates, and the matrix holds that point as a pure translation.
            Vector2 dragScreenPositionTransformed = new Vector2(dragScreenPosition.x, Screen.height - dragScreenPosition.y);

            this.swipeControl.matrix = Matrix4x4.TRS(dragScreenPositionTransformed, Quaternion.identity, Vector3.one);

            Vector3 viewScreenPosition = this.canvas.worldCamera.WorldToScreenPoint(this.rectTransform.position);
            // Screen x of the view's centre, to which OnGUI adds each cell's offset; only x of
            // this value is read.
            this.viewMatrixPosition = new Vector2(viewScreenPosition.x, Screen.height - viewScreenPosition.y);

            if (this.autoPlay)
            {
                StartCoroutine(AutoPlay());
            }

            this.initialized = true;
        }

        private float GetAspect()
        {
            if (this.canvasRect == null)
            {
                this.canvasRect = this.canvas.GetComponent<RectTransform>();
            }

            float rectWidth = this.canvasRect.rect.width;
            int screenWidth = Screen.width;
            // Example: a 1080-pixel-wide screen and a canvas 720 units wide give 1.5.
            return (float)screenWidth / rectWidth;
        }

        private Rect GetRelativeRect(RectTransform childRect, RectTransform parentRect)
        {
            var childPosition = this.canvas.worldCamera.WorldToScreenPoint(childRect.position);
            var parentPosition = this.canvas.worldCamera.WorldToScreenPoint(parentRect.position);
            var relativePosition = childPosition - parentPosition;
            Vector2 size = childRect.rect.size * aspect;
            // The child's offset from the parent in screen pixels becomes the rect's centre.
            // Screen y grows upward, so y is negated and the returned y is the top edge of that
            // centred rect in a y-down space.
            return new Rect(-size.x * 0.5f + relativePosition.x, -(size.y * 0.5f + relativePosition.y), size.x, size.y);
        }

        IEnumerator AutoPlay()
        {
            while (true)
            {
                yield return new WaitForSeconds(autoPlayIntervalSeconds);

                // Advances one cell per interval and wraps past maxValue to startValue; with
                // startValue 0 and maxValue 4 the sequence runs 3, 4, 0. Only Reset or destruction
                // stops it.
                swipeControl.currentValue++;
                if (swipeControl.currentValue > swipeControl.maxValue)
                {
                    swipeControl.currentValue = swipeControl.startValue;
                }
            }
        }



        void Update()
        {

        }

        public bool HasPrev
        {
            get 
            {
                return hasPrev;
            }
        }

        public bool HasNext
        {
            get 
            {
                return hasNext;
            }
        }
        
        void OnGUI()
        {
            if (!this.initialized)
            {
                return;
            }
            
            if (Swiper.RootControlRockCount <= 0 && this.controlEnabled)
            {
                // Rounds the fractional position to the nearest cell index. hasPrev and hasNext
                // follow from it and are refreshed only here, so they keep their old values while
                // layout is paused.
                int value = (int)Mathf.Round(this.swipeControl.smoothValue);
                if (value <= 0)
                {
                    hasPrev = false;
                }
                else
                {
                    hasPrev = true;
                }

                if (value < this.children.Count - 1)
                {
                    hasNext = true;
                }
                else
                {
                    hasNext = false;
                }

                float diff = this.swipeControl.smoothValue - value;

                // Shifts all cells for the fraction past the nearest index. Example: smoothValue
                // 2.3, cell width 400 px and padding 20 px give value 2, diff 0.3 and position
                // -126.
                float position = -(diff * (this.imageRect.width + this.padding));

                for (int i = 0; i < this.children.Count; i++)
                {
                    SwiperCell swiperCell = this.children[i];
                    int correction = i - value;

                    swiperCell.SmoothDiff = Mathf.Abs(i - this.swipeControl.smoothValue);
                    // Continuing the example, cell 3 (correction 1) lands at -126 + 400 + 20 = 294
                    // pixels right of the view centre. Only x is converted back to world space; y
                    // and z are kept.
                    float screenX = position + imageRect.width * (correction) + padding * (correction) + viewMatrixPosition.x;
                    Vector3 worldPoint = canvas.worldCamera.ScreenToWorldPoint(new Vector3(screenX, 0, 0));

                    swiperCell.rectTransform.position = new Vector3(worldPoint.x, swiperCell.rectTransform.position.y, swiperCell.rectTransform.position.z);

                    if (scalable)
                    {
                        // Cells within scaleRange of the current position grow linearly. With
                        // addScaleMax 0.2, scaleRange 1 and SmoothDiff 0.3 the scale is 1.14, and
                        // at a distance of 1 or more it stays 1.
                        float scale = Mathf.Max(addScaleMax * (scaleRange - swiperCell.SmoothDiff), 0);
                        swiperCell.rectTransform.localScale = new Vector3(1f + scale, 1f + scale, 1.0f);
                    }
                }

                // Sorts farthest first, so the nearest cell ends last. SmoothDiff is truncated to
                // hundredths, so cells less than 0.01 apart compare equal and their relative order
                // is not fixed.
                childrenSortingList.Sort((a, b) =>
                {
                    return (int)(b.SmoothDiff * 100f) - (int)(a.SmoothDiff * 100f);
                });

                for (int i = 0; i < childrenSortingList.Count; i++)
                {
                    SwiperCell swiperCell = childrenSortingList[i];

                    // The last entry is the front cell. The curtain is moved to the end just
                    // before that cell is, so among shared siblings it sits under the front cell
                    // and over the rest.
                    if (i == childrenSortingList.Count - 1)
                    {
                        if (curtain != null)
                        {
                            curtain.transform.SetAsLastSibling();
                        }

                        // Fires only when the front cell changes, passing the previous cell first;
                        // on the first pass the previous cell is null.
                        if (lastSwiperCell == null || !lastSwiperCell.Equals(swiperCell))
                        {
                            if (this.onChange != null)
                            {
                                this.onChange(lastSwiperCell, swiperCell);
                            }
                        }
                        lastSwiperCell = swiperCell;
                    }

                    swiperCell.rectTransform.SetAsLastSibling();
                }
            }
        }
    }
}
