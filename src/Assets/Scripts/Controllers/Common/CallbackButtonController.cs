/*
 * Button that reports a stored id. Start adds a click listener, which plays the "OnClick" tween
 * when an animation player is set and passes the id to the listener when one is set. SetId and
 * SetListener can be called any time before the click; the id is 0 until set. Interactable and
 * SetSprite forward to the Button and Image cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Selririx;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Common {
  [RequireComponent(typeof(Image), typeof(Button))]
  public class CallbackButtonController : SelririxMonoBehaviour {
    public BasicTweenPlayer animationPlayer;
    Action<long> callback;
    long id;
    Image image;
    Button button;

    void Awake() {
      image = GetComponent<Image>();
      button = GetComponent<Button>();
    }

    void Start() {
      // The listener is added in Start, after Awake has cached the Button. It reads id and
      // callback at click time, so later SetId or SetListener calls take effect.
      button.onClick.AddListener(() => {
        if (animationPlayer != null) {
          animationPlayer.Play("OnClick");
        }
        if (callback != null) {
          callback(id);
        }
      });
    }

    void Update() {
    }

    public bool Interactable {
      set { button.interactable = value; }
      get { return button.interactable; }
    }

    public void SetSprite(Sprite sprite) {
      image.sprite = sprite;
    }

    public void SetId(long id) {
      this.id = id;
    }

    public void SetListener(Action<long> callback) {
      this.callback = callback;
    }
  }
}
