/*
 * Plays a monster acquisition scene with a background chosen by element, the battle image on its
 * own material, rarity stars, a status panel and the evolution route. One of the Initialize
 * overloads must run before Render; it stores the monster and options and moves step to
 * Initialized. Render runs a timed coroutine of fades, flashes, particles and rarity text, then
 * either shows a first-time talk balloon with voice or goes straight to the status fade-in, which
 * sets StatusRendered. After that, any next-step button fades out unless disabled and invokes the
 * callback passed to Render.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Views.UI;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System.Collections.Generic;
using JsonFx.Json;
using System.ComponentModel;

namespace Selririx.Moefan.Controllers.Common.MonsterGet
{
	public class MonsterGetDirectionController : SelririxMonoBehaviour
	{
		/// <summary>
		/// Awake is the default before Initialize. Next acts only in StatusRendered and moves on to
		/// Completed, so repeated clicks invoke the callback once.
		/// </summary>
		public enum Step
		{
			Awake,
			Initialized,
			StatusRendered,
			Completed
		}

		/// <summary>
		/// Picks the closing jingle in RenderAnimation. Awake sets Other, so SEType must be set
		/// after Awake to get Evolution.
		/// </summary>
		public enum SoundType
		{
			Evolution,		// 進化用
			Other			// ノーマルガチャ
		}

		/// <summary>
		/// Position and camera depth used by the shorter Initialize overloads.
		/// </summary>
		private Vector3 defaultPosition = new Vector3 (100, 0, 0);
		private float defaultCameraDepth = 10;
		private bool isFadeOut = true;

		public Camera directionCamera;
		public Canvas mainCanvas;

		public Image backgroundImage;
		public MeshRenderer monsterImage;
		public Material monsterMaterial;
		public CanvasRelativeScaler monsterCanvasRelativeScaler;
		public BasicTweenPlayer monsterTweenPlayer;
		public CloneTweenPlayer monsterCloneTweenPlayer;

		public GameObject flashEffectPrefab;
		public GameObject newTextEffectPrefab;
		public Vector2 newTextPosition;

		public GameObject backgroundParticleRarePrefab;
		public GameObject backgroundParticleSupreRarePrefab;

		public GameObject raritySupreRareTextEffectPrefab;
		public GameObject rarityRareTextEffectPrefab;
		public GameObject rarityNormalTextEffectPrefab;

		public Sprite fireBackgroundSprite;
		public Sprite waterBackgroundSprite;
		public Sprite aireBackgroundSprite;
		public Sprite earthBackgroundSprite;

		public StartsController startsController;
		public TalkBalloonController talkBalloonController;
		public MonsterStatusController monsterStatusController;

		public List<Button> nextStepButtons;

		public EvolutionRouteController evolutionRouteController;

		private WrappedUserMonster userMonster;
		private bool isFirst;
		private Step step;

		private System.Action callback;

		private Color fadeOutColor;
		private Vector3 defaultMonsterImageScale;
		private SoundType seType;
		public SoundType SEType
		{
			get { return seType; }
			set { seType = value; }
		}

		/// <summary>
		/// Keeps the background and monster hidden until RenderAnimation enables them.
		/// </summary>
		void Awake()
		{
			backgroundImage.enabled = false;
			monsterImage.enabled = false;
			seType = SoundType.Other;
		}

		public void Initialize(WrappedUserMonster userMonster, bool isFirst)
		{
			Initialize(userMonster, defaultPosition, defaultCameraDepth, isFirst, Color.white, true);
		}

		public void Initialize(WrappedUserMonster userMonster, bool isFirst, bool isFadeOut)
		{
			Initialize(userMonster, defaultPosition, defaultCameraDepth, isFirst, Color.white, isFadeOut);
		}
		public void Initialize(WrappedUserMonster userMonster, bool isFirst, Color fadeOutColor)
		{
			Initialize(userMonster, defaultPosition, defaultCameraDepth, isFirst, fadeOutColor, true);
		}

		public void Initialize(WrappedUserMonster userMonster, Vector3 position, float cameraDepth, bool isFirst, Color fadeOutColor, bool isFadeOut)
		{
			this.userMonster = userMonster;
			this.isFirst = isFirst;
			this.fadeOutColor = fadeOutColor;
			this.isFadeOut = isFadeOut;
			this.directionCamera.depth = cameraDepth;

			base.transform.position = position;
			backgroundImage.sprite = SelectBackgroundSprite(userMonster.UserMonster.monster.GetElement());

			Sprite sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage (userMonster.Monster.GetBattleImageId());
			// The scale captured here is restored in OnDestroy.
			defaultMonsterImageScale = monsterImage.transform.localScale;
			// A per-instance copy of the material, so assigning this monster's texture leaves
			// monsterMaterial itself untouched.
			monsterImage.material = new Material (monsterMaterial);
			monsterImage.material.mainTexture = sprite.texture;
			// The scaler receives the texture's pixel width and height.
			monsterCanvasRelativeScaler.relativePixcel = new Vector2 (sprite.texture.width, sprite.texture.height);

			startsController.Initialize(userMonster.UserMonster.monster.rarity);

			monsterStatusController.Initialize (userMonster);
			evolutionRouteController.SetEvolutionRoute (userMonster);

			// Every listed button calls Next, and Next ignores clicks until the status has
			// rendered.
			foreach (Button button in nextStepButtons) {
				button.onClick.AddListener (() => {
					Next();
				});
			}

			step = Step.Initialized;
		}

		/// <summary>
		/// Stores the callback that Next invokes once the scene is dismissed.
		/// </summary>
		public void Render(System.Action callback)
		{
			this.callback = callback;
			StartCoroutine (RenderAnimation ());
		}
		private IEnumerator RenderAnimation()
		{
			backgroundImage.enabled = true;
			monsterImage.enabled = true;

			AudioManager.PlayForSE (SEKey.EvolveFinish);
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.3f, null);
			monsterTweenPlayer.Play ("FadeIn", null);

			// Particles and flash follow 0.05 s after the fade-in starts; four PowerIn clone
			// tweens then run 0.05 s apart.
			yield return new WaitForSeconds (0.05f);
			RenderBackgroundParticle();

			GameObject flashEffectObj = GameObject.Instantiate (flashEffectPrefab);
			base.gameObject.AppendChild(flashEffectObj, false);
			
			yield return new WaitForSeconds (0.1f);
			monsterCloneTweenPlayer.Play ("PowerIn", null);
			yield return new WaitForSeconds (0.05f);
			monsterCloneTweenPlayer.Play ("PowerIn", null);
			yield return new WaitForSeconds (0.05f);
			monsterCloneTweenPlayer.Play ("PowerIn", null);
			yield return new WaitForSeconds (0.05f);
			monsterCloneTweenPlayer.Play ("PowerIn", null);

			startsController.Render (null);

			// The stars get one second before the rarity text appears.
			yield return new WaitForSeconds (1);

			GameObject rarityTextEffectObj = GameObject.Instantiate (SelectRarityTextEffectPrefab (userMonster.UserMonster.monster.rarity));
			base.gameObject.AppendChild (rarityTextEffectObj, false);

			TextFx.TextFxNative textFxNative = rarityTextEffectObj.GetComponent<TextFx.TextFxNative> ();
			// Runs when the rarity text animation finishes. Every branch reaches RenderStatus,
			// either directly or from the talk balloon's callback.
			textFxNative.AnimationManager.PlayAnimation (() => {
				if (isFirst) {
					GameObject effect = GameObject.Instantiate (newTextEffectPrefab);
					base.gameObject.AppendChild (effect, false);
					CanvasRelativePositioner effectPositioner = effect.GetComponent<CanvasRelativePositioner> ();
					effectPositioner.canvas = mainCanvas;
					effectPositioner.relativePosition = newTextPosition;

					// セリフ取得
					string jsonString = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadFirstGetScenario(userMonster.UserMonster.monster.GetImageId());
					// A null scenario skips both the balloon and the voice and goes straight to
					// the status.
					FirstGetScenario scenario = JsonReader.Deserialize<FirstGetScenario>(jsonString);

					if (scenario == null) {
						StartCoroutine(RenderStatus());
					} else
					talkBalloonController.DisplayOn (userMonster.UserMonster.monster.name, scenario.talk, () => {
						// The voice is stopped in DisplayOff's callback, while RenderStatus starts
						// right away without waiting for it.
						talkBalloonController.DisplayOff (()=> {
							AudioManager.StopVoice();
						});
						StartCoroutine(RenderStatus());
					});

					if (scenario != null) {
						AudioClip voice = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(userMonster.Monster.GetImageId(), scenario.voice, false);
						AudioManager.PlayForVoice(voice);
					}
				} else {
					StartCoroutine(RenderStatus());
				}
			});

			// The coroutine does not wait for the text animation's callback; the jingle is chosen
			// 0.5 s after that animation starts.
			yield return new WaitForSeconds (0.5f);

			switch (seType) {
			case SoundType.Evolution:
				AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.EvolveFinish));
				break;
			case SoundType.Other:
				// Rarity 4 and up gets the super-rare gacha jingle; lower rarities get the normal
				// one.
				if(userMonster.Monster.rarity >= 4)
				{
					AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.GachaFinishForSuperRare));
				}else
				{
					AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.GachaFinish));
				}
				break;
			}
		}

		private IEnumerator RenderStatus()
		{
			monsterTweenPlayer.Play ("Slide", null);
			yield return new WaitForSeconds (0.2f);
			// step changes only in the fade-in callback, so Next does nothing while the panel is
			// still fading in.
			monsterStatusController.FadeIn (() => {
				step = Step.StatusRendered;
			});
		}

		private void Next()
		{
			if (step == Step.StatusRendered) {
				step = Step.Completed;
				// With isFadeOut off, the callback runs at once and the screen is left as it is.
				if(isFadeOut)
				{
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.3f, fadeOutColor, () => {
						callback ();
					});
				}else
				{
					callback ();
				}

			}
		}

		public void RenderBackgroundParticle()
		{
			// Rarity 4 and up spawns the super-rare particles and rarity 3 the rare ones; below 3,
			// no particles are added.
			if (userMonster.Monster.rarity >= 4) {
				GameObject backgroundParticleSupreRareObj = GameObject.Instantiate (backgroundParticleSupreRarePrefab);
				base.gameObject.AppendChild (backgroundParticleSupreRareObj, false);
			} else if (userMonster.Monster.rarity >= 3) {
				GameObject backgroundParticleRareObj = GameObject.Instantiate (backgroundParticleRarePrefab);
				base.gameObject.AppendChild (backgroundParticleRareObj, false);
			}
		}
		
		private GameObject SelectRarityTextEffectPrefab (int rarity)
		{
			// Uses the same thresholds as the particles: 4 and up, then 3, else the normal text.
			if (rarity >= 4) {
				return raritySupreRareTextEffectPrefab;
			} else if (rarity >= 3) {
				return rarityRareTextEffectPrefab;
			} else {
				return rarityNormalTextEffectPrefab;
			}
		}
		
		private Sprite SelectBackgroundSprite (Element element)
		{
			switch (element) {
			case Element.Fire:
				return fireBackgroundSprite;
			case Element.Water:
				return waterBackgroundSprite;
			case Element.Air:
				return aireBackgroundSprite;
			case Element.Earth:
				return earthBackgroundSprite;
			default:
				// Any element other than the four throws here, which makes Initialize fail before
				// the step reaches Initialized.
				throw new InvalidEnumArgumentException ("unsupported element");
			}
		}

		/// <summary>
		/// Shape of the first-get scenario JSON: talk is the balloon text and voice is the key
		/// passed to ReadVoice.
		/// </summary>
		public class FirstGetScenario
		{
			public string talk;
			public string voice;
		}

		void OnDestroy()
		{
			// Restores the scale captured in Initialize.
			monsterImage.transform.localScale = defaultMonsterImageScale;
		}
	}
}
