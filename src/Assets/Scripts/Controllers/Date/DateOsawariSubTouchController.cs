/*
 * Forwards Unity pointer down, up, enter and exit events on one UI region to callbacks set by its
 * owner, and lets the owner place and size that region. Every callback starts as an empty lambda,
 * so an event that arrives before the owner assigns one does nothing.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Date
{
  /// <summary>
  /// ・おサワリのタッチ入力管理
  /// </summary>
  public class DateOsawariSubTouchController : SelririxMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
    /// <summary>
    /// The callbacks take no arguments, so the owner has to bind each one to the region it belongs
    /// to when assigning it.
    /// </summary>
    private Action onPointerUpHandler = () => {};
    public Action OnPointerUpHandler {
      set {
        this.onPointerUpHandler = value;
      }
    }
    private Action onPointerDownHandler = () => {};
    public Action OnPointerDownHandler {
      set {
        this.onPointerDownHandler = value;
      }
    }
    private Action onPointerEnterHandler = () => {};
    public Action OnPointerEnterHandler {
      set {
        this.onPointerEnterHandler = value;
      }
    }
    private Action onPointerExitHandler = () => {};
    public Action OnPointerExitHandler {
      set {
        this.onPointerExitHandler = value;
      }
    }

    // 初期化
    void Awake () {
    }

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }

    /// <summary>
    /// The PointerEventData is ignored; only the fact that the event happened is passed on.
    /// </summary>
    public void OnPointerUp( PointerEventData eventData ) {
      this.onPointerUpHandler();
    }

    public void OnPointerDown( PointerEventData eventData ) {
      this.onPointerDownHandler();
    }

    public void OnPointerEnter( PointerEventData eventData ) {
      this.onPointerEnterHandler();
    }

    public void OnPointerExit( PointerEventData eventData ) {
      this.onPointerExitHandler();
    }

    /// <summary>
    /// x and y become the anchoredPosition, an offset from the anchors rather than the parent's
    /// corner, and width and height become sizeDelta, which equals the real size only when the
    /// anchors coincide.
    /// </summary>
    public void SetRect(Selririx.Moefan.Services.DateTransactionService.OsawariJson.Rect rect) {
      rectTransform.anchoredPosition = new Vector2(rect.x, rect.y);
      rectTransform.sizeDelta = new Vector2(rect.width, rect.height);
    }
  }
}
