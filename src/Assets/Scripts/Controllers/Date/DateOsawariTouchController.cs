/*
 * Turns mouse input over three overlapping touch regions (All, Face, Bust) into click and drag
 * callbacks. Initialize binds each sub controller's pointer events to this class, tagging them
 * with their region, sizes the regions, and starts EventLoop. Every 0.05 s, EventLoop compares
 * mouse samples to start, continue or wind down a drag. Enter and exit events keep enterMap and
 * currentOsawariPosition current, and the drag callbacks report that region. OnGUI draws a hand
 * sprite at the pointer while the button is held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Selririx.Framework;
using static Selririx.Moefan.Services.DateTransactionService.OsawariJson;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Date
{
  public class DateOsawariTouchController : SelririxMonoBehaviour {
    public enum OsawariPosition
    {
      All,
      Face,
      Bust,
      /// <summary>
      /// Out means the pointer is inside none of the regions.
      /// </summary>
      Out
    }

    public SpriteRenderer handSprite;
    public DateOsawariTutorialHandController tutorialHand;
    public DateOsawariSubTouchController allSubTouchController;
    public DateOsawariSubTouchController faceSubTouchController;
    public DateOsawariSubTouchController bustSubTouchController;

    /// <summary>
    /// World-unit lift applied to the hand sprite so it sits above the pointer.
    /// </summary>
    public float handPositionOffsetY = 0.7f;
    /// <summary>
    /// World-unit movement between two samples taken 0.05 s apart that counts as dragging.
    /// </summary>
    public float dragThreshold = 0.05f;
    /// <summary>
    /// Longest time in seconds from pointer down to up that still counts as a click.
    /// </summary>
    public float clickThresholdTime = 0.2f;

    public bool Dragging { get { return this.dragging; } }

    private float downTime;
    /// <summary>
    /// Number of non-moving samples that are tolerated before a drag ends. It is reset to 6 on each
    /// moving sample, which gives about 6 × 0.05 = 0.3 s of stillness.
    /// </summary>
    private int dragCountDown;
    private bool dragging;

    /// <summary>
    /// One entry per region, and several can be true at once because the regions can overlap.
    /// </summary>
    private Dictionary<OsawariPosition, bool> enterMap = new Dictionary<OsawariPosition, bool>();
    private OsawariPosition currentOsawariPosition = OsawariPosition.Out;

    private Action<OsawariPosition> onCharacterDragHandler;
    public Action<OsawariPosition> OnCharacterDragHandler {
      set {
        this.onCharacterDragHandler = value;
      }
    }
    private Action<OsawariPosition> onCharacterClickHandler;
    public Action<OsawariPosition> OnCharacterClickHandler {
      set {
        this.onCharacterClickHandler = value;
      }
    }
    private Action<OsawariPosition> onCharacterDragStartHandler;
    public Action<OsawariPosition> OnCharacterDragStartHandler {
      set {
        this.onCharacterDragStartHandler = value;
      }
    }
    private Action<OsawariPosition> onCharacterDragStopHandler;
    public Action<OsawariPosition> OnCharacterDragStopHandler {
      set {
        this.onCharacterDragStopHandler = value;
      }
    }
    private Action<OsawariPosition> onCharacterDragExitHandler;
    public Action<OsawariPosition> OnCharacterDragExitHandler {
      set {
        this.onCharacterDragExitHandler = value;
      }
    }
    private Action<OsawariPosition> onCharacterDragEnterHandler;
    public Action<OsawariPosition> OnCharacterDragEnterHandler {
      set {
        this.onCharacterDragEnterHandler = value;
      }
    }
    /// <summary>
    /// Receives the distance moved in each sample that counts as a drag.
    /// </summary>
    private Action<float> onDiffHandler;
    public Action<float> OnDiffHandler {
      set {
        this.onDiffHandler = value;
      }
    }

    // 初期化
    void Awake () {
    }

    void Start () {
    }

    void Update () {
    }

    /// <summary>
    /// Unity may call OnGUI several times per frame, so the hand can be repositioned more than once
    /// per frame.
    /// </summary>
    void OnGUI() {
      TraceHand();
    }

    public void Initialize( TouchRect touchRect ) {
      gameObject.SetActive(true);

      // Seeding all three keys as false means AllExit and GetEnterPosition start from the state
      // where the pointer is outside every region.
      this.enterMap[OsawariPosition.All] = false;
      this.enterMap[OsawariPosition.Face] = false;
      this.enterMap[OsawariPosition.Bust] = false;

      // Each lambda captures its own region value, so one shared handler can tell the three
      // regions apart.
      SetSubTouchCallback(allSubTouchController, OsawariPosition.All);
      SetSubTouchCallback(faceSubTouchController, OsawariPosition.Face);
      SetSubTouchCallback(bustSubTouchController, OsawariPosition.Bust);

      allSubTouchController.SetRect(touchRect.all);
      faceSubTouchController.SetRect(touchRect.face);
      bustSubTouchController.SetRect(touchRect.bust);

      StartCoroutine(EventLoop());
    }

    /// <summary>
    /// Returns true when no region is entered, and also when the map is empty.
    /// </summary>
    private bool AllExit() {
      foreach (var value in this.enterMap.Values) {
        if (value) {
          return false;
        }
      }
      return true;
    }

    private void SetSubTouchCallback(DateOsawariSubTouchController controller, OsawariPosition position) {
      controller.OnPointerUpHandler = () => OnPointerUp(position);
      controller.OnPointerDownHandler = () => OnPointerDown(position);
      controller.OnPointerEnterHandler = () => OnPointerEnter(position);
      controller.OnPointerExitHandler = () => OnPointerExit(position);
    }

    public void OnPointerUp(OsawariPosition position) {
      // Example: down at 1.00 and up at 1.15 gives 0.15 < 0.2, which is a click, while up at 1.25
      // gives nothing. Dragging stays true for up to six samples after motion stops, so releasing
      // straight after a drag produces no click.
      if (!Dragging && Time.time - this.downTime < this.clickThresholdTime && this.onCharacterClickHandler != null) {
        this.onCharacterClickHandler(position);
      }
    }

    public void OnPointerDown(OsawariPosition position) {
      this.downTime = Time.time;
    }

    public void OnPointerEnter(OsawariPosition position) {
      // The most recently entered region becomes current even when another region is still
      // entered.
      this.enterMap[position] = true;
      this.currentOsawariPosition = position;

      if (this.onCharacterDragEnterHandler != null && Dragging) {
        this.onCharacterDragEnterHandler(position);
      }
    }

    public void OnPointerExit(OsawariPosition position) {
      this.enterMap[position] = false;
      // Falls back to another region that is still entered. For example, leaving Face while All is
      // still entered makes All current, and leaving the last region makes it Out.
      this.currentOsawariPosition = GetEnterPosition();

      if (this.onCharacterDragExitHandler != null && Dragging) {
        this.onCharacterDragExitHandler(position);
      }
    }

    /// <summary>
    /// Returns the key of the first true entry in enumeration order, or Out when there is none.
    /// </summary>
    private OsawariPosition GetEnterPosition() {
      foreach (var enter in this.enterMap) {
        if (enter.Value)
          return enter.Key;
      }
      return OsawariPosition.Out;
    }

    public void OnDragStop(OsawariPosition position) {
      if (this.onCharacterDragStopHandler != null) {
        this.onCharacterDragStopHandler(position);
      }
    }

    IEnumerator EventLoop () {
      // None means there is no earlier sample yet, so the first sample of a press only records a
      // position.
      var prevPosition = new None<Vector2>() as Option<Vector2>;

      while(true)
      {
        // Read once per tick so the whole tick uses the same answer.
        bool currentAllExit = AllExit();

        if (Input.GetMouseButton (0)) {
          var currentPosition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);

          prevPosition.Each(_prevPosition=> {
            var diff = currentPosition - _prevPosition;
            // Example: a move of 0.08 inside some region calls ProcessDrag. A move of 0.03, or any
            // move while outside every region, counts down toward a drag stop.
            if (diff.magnitude > this.dragThreshold && !currentAllExit) {
              ProcessDrag(diff);
            } else {
              ProcessDragStop();
            }
          });

          prevPosition = new Some<Vector2>(currentPosition);
        }
        else {
          // Clearing the previous sample on release stops the next press from measuring against a
          // stale position, and the countdown keeps running while the button is up.
          prevPosition = new None<Vector2>();
          ProcessDragStop();
        }

        yield return new WaitForSeconds (0.05f);
      }
    }

    /// <summary>
    /// The diff callback fires before the drag state changes. The first qualifying sample fires
    /// only the start callback, and later ones fire the drag callback.
    /// </summary>
    private void ProcessDrag(Vector2 diff) {
      if (this.onDiffHandler != null) {
        this.onDiffHandler(diff.magnitude);
      }
      this.dragCountDown = 6;
      if (Dragging && this.onCharacterDragHandler != null) {
        this.onCharacterDragHandler(this.currentOsawariPosition);
      }
      if (!Dragging) {
        this.dragging = true;
        if (this.onCharacterDragStartHandler != null){
          this.onCharacterDragStartHandler(this.currentOsawariPosition);
        }
      }
    }

    private void ProcessDragStop() {
      if (Dragging) {
        this.dragCountDown--;
        // OnDragStop runs before dragging is cleared, so the stop callback still sees Dragging as
        // true.
        if (this.dragCountDown <= 0) {
          OnDragStop(this.currentOsawariPosition);
          this.dragging = false;
        }
      }
    }

    private void TraceHand() {
      var offset = new Vector2(0, this.handPositionOffsetY);
      var handPosition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
      var position = handPosition + offset;

      if (Input.GetMouseButton (0)) {
        // Stop returns at once when the tutorial hand is not moving, so calling it on every held
        // frame only takes effect the first time.
        this.tutorialHand.Stop();

        this.handSprite.enabled = true;
        this.handSprite.transform.localPosition = position;
      }
      else {
        this.handSprite.enabled = false;
      }
    }
  }
}
