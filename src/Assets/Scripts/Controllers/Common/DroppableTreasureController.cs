/*
 * Animates a dropped treasure icon. Initialize sets its sprite and landing point, and Drop starts
 * a coroutine. The coroutine fades the icon in while moving it to that point over DropTime, then
 * fades it out while scaling it up over DisappearTime, and then destroys the object. TotalTime
 * tells callers how long the whole sequence lasts.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System.Collections;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common
{
    ///<summary>
    /// <para>落下する宝箱</para>
    ///</summary>
    public class DroppableTreasureController : SelririxMonoBehaviour
    {
		public Image treasureImage;
		private Vector3 targetPosition;

        public float initialDropTime = 0.6f;

        public float initialDisappearTime = 0.4f;

        public float DropTime { get; set; }

        public float DisappearTime { get; set; }

        public float TotalTime {
            get {
                return DropTime + DisappearTime;
            }
        }

        /// <summary>
        /// Copies the inspector defaults into the properties, so callers can still change DropTime
        /// or DisappearTime after Awake and before Drop.
        /// </summary>
        public void Awake()
        {
            DropTime = initialDropTime;
            DisappearTime = initialDisappearTime;
        }

        public void Initialize(Sprite treasureImage, Vector3 targetPosition)
		{
			this.treasureImage.overrideSprite = treasureImage;
			this.targetPosition = targetPosition;
		}

		public void Drop()
		{
			StartCoroutine( DoDrop() );
		}

		public IEnumerator DoDrop()
		{
			iTween.FadeFrom( gameObject, iTween.Hash(
				"alpha", 1f,
				"amount", 0f,
				"time", DropTime,
				"eastype", iTween.EaseType.easeOutExpo
			) );

			iTween.MoveTo( gameObject, iTween.Hash(
				"position", targetPosition,
				"time", DropTime,
				"eastype", iTween.EaseType.easeOutExpo
			) );

			// The fade-out and scale start only after the drop phase has ended, and the object is
			// destroyed once DisappearTime more has passed.
			yield return new WaitForSeconds( DropTime );

			iTween.FadeTo( gameObject, iTween.Hash(
				"alpha", 0f,
				"time", DisappearTime,
				"eastype", iTween.EaseType.easeOutExpo
			) );

			iTween.ScaleTo( gameObject, iTween.Hash(
				"x", 1.4f,
				"y", 1.4f,
				"time", DisappearTime,
				"eastype", iTween.EaseType.easeInExpo
			) );

			yield return new WaitForSeconds( DisappearTime );

			Destroy ( gameObject );
		}
    }
}
