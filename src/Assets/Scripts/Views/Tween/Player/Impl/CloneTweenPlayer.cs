/*
 * Plays its tweens on a freshly built clone instead of on itself, so several runs can overlap.
 * Each Play overload calls Clone, which builds a child object at the given position, copies the
 * tweens and one visible renderer onto it, and attaches a BasicTweenPlayer. That player is started
 * with a callback from MakeCallback. The callback destroys the clone, calls the caller's callback
 * and, if loop is set, plays again on a new clone.
 */
using System;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Animation;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine.UI;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Views.Tween.Player.Impl {
	public class CloneTweenPlayer : AbstractTweenPlayer {

		public bool extendPosition;
		public Vector3 defaultAdventPosition = new Vector3(0, 0, -50f);
		public GameObject parentObject;

		public void Play (Vector3 adventPosition, Action callback = null) {
			var property = new PlayProperty ();
			property.Callback = callback;
			var player = this.Clone (adventPosition);
			player.Play (MakeCallback (player.gameObject, adventPosition, property));
		}
		
		public void Play (Vector3 adventPosition, string group, Action callback = null) {
			var property = new PlayProperty ();
			property.Callback = callback;
			property.Group = group;
			var player = this.Clone (adventPosition);
			player.Play (group, MakeCallback (player.gameObject, adventPosition, property));
		}

		/// <summary>
		/// MakeCallback reads the caller's callback before this line overwrites it, so the
		/// PlayProperty passed in is changed in place.
		/// </summary>
		public void Play (Vector3 adventPosition, PlayProperty property) {
			var player = this.Clone (adventPosition);
			property.Callback = MakeCallback (player.gameObject, adventPosition, property);
			player.Play (property);
		}

		/// <summary>
		/// A plain Play call from the base class spawns the clone at defaultAdventPosition.
		/// </summary>
		public override void Play (PlayProperty property) {
			this.Play (this.defaultAdventPosition, property);
		}

		private Action MakeCallback (GameObject obj, Vector3 adventPosition, PlayProperty property) {

			var callback = property.Callback;

			// A separate copy is kept for looping because the original property's Callback gets
			// replaced. Target is not carried over to the copy.
			var newPropety = new PlayProperty ();
			newPropety.Callback = callback;
			newPropety.Group = property.Group;
			newPropety.AnimationContainer = property.AnimationContainer;

			Action clearCallback = delegate () {
				Destroy (obj);
				if (callback != null) {
					callback ();
				}
				if (loop) {
					Play (adventPosition, newPropety);
				}
			};

			return clearCallback;
		}
		
		private BasicTweenPlayer Clone(Vector3 adventPosition) {
			var cloneObject = new GameObject ();

			if (parentObject != null) {
				parentObject.AppendChild (cloneObject, false);
			} else {
				gameObject.AppendChild (cloneObject, false);
			}

			// NOTE CanvasにTweenを付けた場合、RectTransformが自動で追加される。
			// 実装を簡潔にするため、クローンの方にRectTransformを必ず追加する。
			var currentRectTransform = this.GetComponent<RectTransform> ();
			if (currentRectTransform != null) {
				var cloneRectTransform = cloneObject.AddComponent<RectTransform> ();
				cloneRectTransform.sizeDelta = currentRectTransform.sizeDelta;
				cloneRectTransform.anchoredPosition = currentRectTransform.anchoredPosition;
				cloneRectTransform.anchorMin = currentRectTransform.anchorMin;
				cloneRectTransform.anchorMax = currentRectTransform.anchorMax; 
			}

			// With extendPosition, adventPosition is ignored and the clone takes this object's
			// localPosition value, applied relative to the clone's own parent.
			if (this.extendPosition) {
				cloneObject.transform.localPosition = this.transform.localPosition;
			} else {
				cloneObject.transform.localPosition = adventPosition;
			}
			cloneObject.transform.localScale = this.transform.localScale;
		
			// Every tween is copied here whatever its group. Group filtering happens later in the
			// clone's player.
			AbstractTween[] original;
			if (animationContainer == null) {
				original = this.GetComponents<AbstractTween> ();
			} else {
				original = animationContainer.GetComponents<AbstractTween> ();
			}

			foreach (AbstractTween origin in original) {
				origin.CopyTo<AbstractTween> (cloneObject);
			}

			// NOTE 特定コンポーネントはコピーする必要があるので個別に対応する

			var image = this.GetComponent<Image> ();
			// Only one kind of renderer is copied, checked in this order: Image; then MeshRenderer
			// together with its MeshFilter and LayeredRenderer; then SpriteRenderer.
			if (image != null) {

				image.CopyTo<Image> (cloneObject);

				// NOTE マテリアルは個別に用意する必要がある
				image.material = new Material (image.material);
			} else {

				var meshRenderer = this.GetComponent<MeshRenderer> ();
				if (meshRenderer != null) {
					meshRenderer.CopyTo<MeshRenderer> (cloneObject);
				
					var meshFilter = this.GetComponent<MeshFilter> ();
					if (meshFilter != null) {
						meshFilter.CopyTo<MeshFilter> (cloneObject);
					}
					var layeredRenderer = this.GetComponent<LayeredRenderer> ();
					if (layeredRenderer != null) {
						layeredRenderer.CopyTo<LayeredRenderer> (cloneObject);
					}
				} else {

					var spriteRenderer = this.GetComponent<SpriteRenderer> ();
					if (spriteRenderer != null) {
						spriteRenderer.CopyTo<SpriteRenderer> (cloneObject);
					}
				}
			}
			
			// The clone's player takes over delay but not loop, so looping is driven by
			// MakeCallback and not by the clone.
			var player = cloneObject.AddComponent<BasicTweenPlayer> ();
			player.delay = this.delay;
			return player;
		}
	}
}
