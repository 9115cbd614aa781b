/*
 * Shows a tutorial guide and hand that fade in and swing right and then left through named tweens
 * until stopped. The move flag ignores repeated Move or Stop calls. After Stop clears it, the loop
 * ends once the current left tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Date
{
  public class DateOsawariTutorialHandController : SelririxMonoBehaviour {
    public Image guideImage;
    public Image handImage;
    public BasicTweenPlayer tweenPlayer;

    private bool move;

    void Awake() {
      // Zero duration hides both images at once, so the tutorial starts invisible.
      this.guideImage.CrossFadeAlpha(0, 0, false);
      this.handImage.CrossFadeAlpha(0, 0, false);
    }

    public void Initialize(float y) {
      var position = rectTransform.anchoredPosition;
      rectTransform.anchoredPosition = new Vector2(position.x, y - 166);
    }

    public void Move() {
      if (this.move) {
        return;
      }
      this.guideImage.CrossFadeAlpha(1.0f, 0.3f, false);
      this.handImage.CrossFadeAlpha(1.0f, 0.3f, false);
      this.move = true;
      // Each tween starts the next one from its completion callback. Stop does not interrupt the
      // tween that is playing, so that leg finishes while the images fade out.
      MoveLoop();
    }

    public void Stop() {
      if (!this.move) {
        return;
      }
      this.guideImage.CrossFadeAlpha(0.0f, 0.3f, false);
      this.handImage.CrossFadeAlpha(0.0f, 0.3f, false);
      this.move = false;
    }

    private void MoveLoop() {
      this.tweenPlayer.Play("MoveRight", () => {
        this.tweenPlayer.Play("MoveLeft", () => {
          if (this.move) {
            MoveLoop();
          }
        });
      });
    }
  }
}
