/*
 * Switches a button between a normal and a focus image. One of the two images is active at a time
 * and serves as the Button's target graphic. IsFocused reads this state from the focus image's
 * active flag. Awake caches the Button and starts unfocused.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common {
  [RequireComponent(typeof(Button))]
  public class ButtonController : SelririxMonoBehaviour {
    public Image normalImage;
    public Image focusImage;

    Button button;

    public bool IsFocused {
      get { return focusImage.gameObject.activeSelf; }
    }

    void Awake() {
      button = GetComponent<Button>();
      SetFocus(false);
    }

    void Start() {
    }

    void Update() {
    }

    // Public method.
    public void SetFocus(bool focus) {
      if (focus) {
        focusImage.gameObject.SetActive(true);
        // The target graphic follows the visible image, so the Button's transition tint applies to
        // what is shown.
        button.targetGraphic = focusImage;
        normalImage.gameObject.SetActive(false);
      } else {
        normalImage.gameObject.SetActive(true);
        button.targetGraphic = normalImage;
        focusImage.gameObject.SetActive(false);
      }
    }
  }
}
