/*
 * Lifts a UI object out of its layout into this overlay's contents so it shows above a backdrop,
 * and puts it back on Close. Show records the object's parent, sibling index, layer, scale and
 * local position, and leaves a same-size placeholder in its slot. When given a button, Show also
 * fits the close button over that button's on-screen rect. Close, gated by CanCloseFunc, restores
 * the object from those records, runs onClose, forwards the click to the original button, then
 * destroys the arrows and the overlay. Show must run before Close, which reads the recorded
 * fields.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Tutorial
{
    public class LimitedTapOverlayController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Overlaycontrollerの背後のcamera
        /// </summary>
        public new Camera camera;

        /// <summary>
        /// 強調表示 + closeボタンが配置されたオブジェクト
        /// </summary>
        public GameObject contents;

        /// <summary>
        /// closeボタン
        /// </summary>
        public Button closeButton;

        /// <summary>
        /// Shown one at a time through ShowArrowPosition; MoveTopArrow and MoveBottomArrow can
        /// re-parent them.
        /// </summary>
        public GameObject topArrow;

        public GameObject bottomArrow;

        /// <summary>
        /// 黒背景
        /// </summary>
        public GameObject panelObject;

        /// <summary>
        /// Deactivated together with the close button when Show gets no button.
        /// </summary>
        public GameObject raycastBlocker;

        /// <summary>
        /// Filled in Show before the object moves and written back in Close; a second Show before
        /// Close overwrites them.
        /// </summary>
        private int moveObjectOriginalLayer;
        private Transform moveObjectOriginalParent;
        private int moveObjectOriginalSliblingIndex;
        private Vector3 moveObjectOriginalLocalScale;
        private Vector3 moveObjectOriginalLocalPosition;

        /// <summary>
        /// 強調表示する親オブジェクト
        /// </summary>
        private GameObject moveObject;
        /// <summary>
        /// 強調表示対象の親オブジェクトが生成破棄される現象に対処した
        /// </summary>
        private GameObject dummyObject;
        /// <summary>
        /// 強調表示オブジェクトのButton
        /// </summary>
        private Button button;

        /// <summary>
        /// 強調表示終了後に処理される関数 （デフォルトでアクションなし)
        /// </summary>
        public event System.Action onClose = () => { };
        /// <summary>
        /// 黒背景を表示するか？
        /// </summary>
        private bool showBlackBoard;
        /// <summary>
        /// 矢印を表示するか？
        /// </summary>
        private ArrowPosition showArrowPosition;

        /// <summary>
        /// 黒背景を表示/非表示を設定また取得する
        /// </summary>
        public bool ShowBlackBoard
        {
            get
            {
                return showBlackBoard;
            }
            set
            {
                // Only the alpha changes: 0.5 dims what lies behind, 0 leaves the panel fully
                // transparent. panelObject must carry an Image.
                Image i = panelObject.GetComponent<Image>();
                if (value)
                {
                    i.color = new Color(0, 0, 0, 0.5f);
                }
                else
                {
                    i.color = new Color(0, 0, 0, 0);
                }
                showBlackBoard = value;
            }
        }

        /// <summary>
        /// 矢印の表示/非表示を設定また取得する
        /// </summary>
        public ArrowPosition ShowArrowPosition
        {
            get
            {
                return showArrowPosition;
            }
            set
            {
                // A value other than None, Top or Bottom leaves both arrows unchanged but is still
                // stored.
                switch (value)
                {
                    case ArrowPosition.None:
                        topArrow.SetActive(false);
                        bottomArrow.SetActive(false);
                        break;
                    case ArrowPosition.Top:
                        topArrow.SetActive(true);
                        bottomArrow.SetActive(false);
                        break;
                    case ArrowPosition.Bottom:
                        topArrow.SetActive(false);
                        bottomArrow.SetActive(true);
                        break;
                }
                showArrowPosition = value;
            }
        }

        void Awake()
        {
            // By default Close forwards the click to the original button, and closing is always
            // allowed until a caller replaces CanCloseFunc.
            this.CanInvokeOriginalButtonClick = true;
            CanCloseFunc = (_) => { return true; };
        }

        /// <summary>
        /// 強調表示する
        /// </summary>
        /// <param name="moveObject">強調表示対象</param>
        public void Show(GameObject moveObject)
        {
            Show(moveObject, null, null);
        }

        /// <summary>
        /// 強調表示する
        /// </summary>
        /// <param name="moveObject">強調表示対象</param>
        /// <param name="button">強調表示対象に付属しているボタン</param>
        public void Show(GameObject moveObject, Button button)
        {
            // With no button the rect is null, and the three-argument Show then skips sizing the
            // close button.
            var rect = button != null ? button.GetComponent<RectTransform>() : null;
            Show(moveObject, button, rect);
        }

        /// <summary>
        /// 強調表示する
        /// </summary>
        /// <param name="moveObject">強調表示対象</param>
        /// <param name="button">強調表示対象に付属しているボタン</param>
        /// <param name="rect">サイズを合わせたいボタンのRect</param>
        public void Show(GameObject moveObject, Button button, RectTransform rect)
        {
            // Moving this overlay to the last sibling makes it draw after, and so over, the other
            // UI under the same parent.
            this.transform.SetAsLastSibling();

            this.moveObject = moveObject;
            this.button = button;

            moveObjectOriginalLayer = this.moveObject.layer;
            moveObjectOriginalParent = this.moveObject.transform.parent;
            moveObjectOriginalSliblingIndex = this.moveObject.transform.GetSiblingIndex();
            moveObjectOriginalLocalScale = this.moveObject.transform.localScale;
            moveObjectOriginalLocalPosition = this.moveObject.transform.localPosition;

            //サイズを取得
            var size = this.moveObject.GetComponent<RectTransform>().sizeDelta;
            //強調表示時に[特別な描画]をした場合におかしくなるかもしれないため、強調表示用オブジェクトの元の親を専用Dummy親で差し替える
            dummyObject = new GameObject();

            // The placeholder gets the target's sizeDelta and matching LayoutElement minimums, so
            // a layout group keeps the same space in the old slot while the target is away.
            var rectTransform = dummyObject.AddComponent<RectTransform>();
            var layoutElement = dummyObject.AddComponent<LayoutElement>();

            // With worldPositionStays false, the placeholder's local values are taken as is and
            // then set from the recorded ones at the same sibling index.
            dummyObject.transform.SetParent(moveObjectOriginalParent, false);
            dummyObject.transform.SetSiblingIndex(moveObjectOriginalSliblingIndex);
            dummyObject.layer =  moveObjectOriginalLayer;
            dummyObject.transform.localPosition = moveObjectOriginalLocalPosition;
            dummyObject.transform.localScale = moveObjectOriginalLocalScale;

            rectTransform.sizeDelta = size;

            layoutElement.minWidth = size.x;
            layoutElement.minHeight = size.y;


            // Re-parenting with true keeps the world position; scale is then reset to one and z
            // moved to the contents plane, so the object stays at its old x/y.
            this.moveObject.transform.SetParent(contents.gameObject.transform, true);
            this.moveObject.transform.localScale = Vector3.one;
            this.moveObject.transform.position = new Vector3(
                this.moveObject.transform.position.x,
                this.moveObject.transform.position.y,
                this.contents.transform.position.z);

            this.moveObject.layer = contents.layer;

            if (button != null)
            {
                var m2 = this.closeButton.GetComponent<RectTransform>();
                var buttonRect = rect != null ? rect : button.GetComponent<RectTransform>();
                Debug.Log("buttonRect[{0}]".Formats(buttonRect.sizeDelta));

                // The button's world size is divided by the close button's lossy scale: width 200
                // at scale 0.5, under a close button at scale 1, gives 100.
                var size2 = new Vector2(buttonRect.sizeDelta.x * buttonRect.transform.lossyScale.x,
                    buttonRect.sizeDelta.y * buttonRect.transform.lossyScale.y);
                m2.pivot = buttonRect.pivot;
                m2.sizeDelta = new Vector2(size2.x / m2.transform.lossyScale.x, size2.y / m2.transform.lossyScale.y);
                // Only x and y come from the button; the Vector2 converts with z zero, so the
                // close button ends at z 0.
                m2.transform.position = new Vector2(buttonRect.transform.position.x, buttonRect.transform.position.y);
            }
            else
            {
                this.closeButton.gameObject.SetActive(false);
                this.raycastBlocker.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Closeボタンを無効化。
        /// </summary>
        public void SetCloseButtonDisable()
        {
            // The close button stays active but has no area left to tap.
            closeButton.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        }

        /// <summary>
        /// 強調表示しているオブジェクトを持つ親が生成破棄を行っても対処できるよう
        /// 強調表示した親の子になっている強調表示オブジェクトを強調表示前の子に戻す
        /// </summary>
        public void Close()
        {
            // When CanCloseFunc returns false nothing happens: the object stays in the overlay and
            // onClose does not run.
            if (!this.CanCloseFunc(this))
            {
                return;
            }
            // Unity's Destroy takes effect at the end of the frame, so the placeholder is still
            // present when the object is put back at the recorded sibling index.
            Destroy(dummyObject);

            moveObject.transform.SetParent(moveObjectOriginalParent);
            moveObject.transform.SetSiblingIndex(moveObjectOriginalSliblingIndex);
            moveObject.layer = moveObjectOriginalLayer;
            // ここら辺で、元の座標と位置を設定しているのに、戻らない現象が発生するので再設定
            moveObject.transform.localPosition = moveObjectOriginalLocalPosition;
            moveObject.transform.localScale = moveObjectOriginalLocalScale;

            // 閉じた時の処理があれば実行する
            onClose();
            // onClose, which starts as an empty delegate so it needs no null check, has run just
            // before this. The original click follows only if CanInvokeOriginalButtonClick is set
            // and Show received a button.
            if (this.CanInvokeOriginalButtonClick && button != null)
            {
                button.onClick.Invoke();
            }
            // MoveArrow can re-parent the arrows outside this overlay, so destroying gameObject
            // alone would not remove them.
            Destroy(topArrow);
            Destroy(bottomArrow);
            Destroy(gameObject);
        }

        public void SetCameraPosition(Vector3 position)
        {
            this.camera.transform.position = position;
        }

        public void SetCameraDepth(float depth)
        {
            camera.depth = depth;
        }

        public void MoveTopArrow(RectTransform parent)
        {
            MoveArrow(topArrow, parent);
        }

        public void MoveBottomArrow(RectTransform parent)
        {
            // The −1 flips the offset so the arrow sits at the parent's lower edge.
            MoveArrow(bottomArrow, parent, -1);
        }

        public bool CanInvokeOriginalButtonClick { get; set;}
        public System.Func<LimitedTapOverlayController,bool> CanCloseFunc{private get;set;}

        private void  MoveArrow (GameObject arrow, RectTransform parent, float magnitudeY = 1f)
        {
            arrow.transform.SetParent(parent);
            Vector3 arrowPos = arrow.transform.position;
            Vector3 parentPos = parent.position;
            arrowPos.x = parentPos.x;
            Vector3 parentPos2 = parent.position;
            // The offset is half the parent's scaled height: for height 100 at lossy scale 2, the
            // arrow sits 100 world units above the parent's pivot, or 100 below with magnitudeY
            // −1.
            arrowPos.y = parentPos2.y + (magnitudeY * parent.sizeDelta.y * parent.lossyScale.y / 2f);
            arrowPos.z = parent.position.z;
            arrow.transform.position = arrowPos;
        }
    }
}
