/*
 * Manages the battle background. Initialize spawns the area's "normal" background as a child, and
 * the coroutines tint a fade panel, shake the field, or swap in the area's "boss" background. Each
 * coroutine starts an iTween animation and then waits the same time, so a caller yielding on it
 * resumes when the animation ends. Initialize must run before ChangeBossField, which reads area
 * and backObj.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using Selririx.Logging;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Battle
{
    public class FieldController : SelririxMonoBehaviour {
        public Image fadeOutPanelImage;

		GameObject backObj;

		Area area;

		/// <summary>
		/// Black at 75% opacity, the colour PaintWithFading tints the panel to.
		/// </summary>
		Color paintingColor = new Color (0f, 0f, 0f, 0.75f);


		public void Initialize( Area area){
			this.area = area;

			var backPrefab = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.ReadAreaBackground( area.backgroundImageId, "normal");

			backObj = InstantiateAsChild (backPrefab);
		}

		public IEnumerator PaintWithFading( float time = 0){
			iTween.ColorTo (fadeOutPanelImage.gameObject, paintingColor, time);
			yield return new WaitForSeconds (time);
		}

		public IEnumerator ShakeField( float power, float time = 0){
			iTween.ShakePosition (gameObject, new Vector3(power, power),time);
			yield return new WaitForSeconds (time);
		}

		/// <summary>
		/// The old background moves to the last sibling so it draws over the new one while it fades
		/// to transparent. It is destroyed once the wait ends. With the default time of 0 the swap
		/// is immediate.
		/// </summary>
		public IEnumerator ChangeBossField( float time = 0){
			var temp = backObj;
			var backPrefab = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.ReadAreaBackground( area.backgroundImageId, "boss");
			backObj = InstantiateAsChild (backPrefab);
			temp.transform.SetAsLastSibling ();
			iTween.FadeTo (temp, 0, time);
			yield return new WaitForSeconds (time);
			Destroy (temp);
		}
    }
}
