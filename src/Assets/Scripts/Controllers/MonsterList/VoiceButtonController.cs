/*
 * Drives a button that plays a random character voice line for one user monster. SetUserMonster
 * must be called before SetDisplay or a tap, since both read the stored monster. When the monster
 * has no voice name, SetDisplay greys the button out with an override sprite and disables the
 * Button component. It swaps in a second sprite once the monster has no next love level. A tap
 * builds the allowed voice types from rarity and love state, picks one uniformly and hands the
 * clip to the audio manager.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;


namespace Selririx.Moefan.Controllers.MonsterList
{
	public class VoiceButtonController : SelririxMonoBehaviour
	{
		public Sprite overrideSprite;
		public Sprite allOpenedOverrideSprite;
		public Image image;

		private Button button;
		private UserMonster targetUserMonster;

		private void Awake()
		{
			button = GetComponent<Button>();
		}

		/// <summary>
		/// Fetches the Button lazily, so calls that arrive before Awake still find it.
		/// </summary>
		private Button GetButton()
		{
			if (button == null) {
				button = GetComponent<Button>();
			}
			return button;
		}

		private void Start()
		{
			GetButton().onClick.AddListener(OnButtonTap);
		}


		public void SetUserMonster(UserMonster userMonster)
		{
			targetUserMonster = userMonster;
		}


		public void SetDisplay()
		{
			// SetEnable(true) clears the override sprite, so the all-opened sprite must be
			// assigned after it or it would be wiped.
			if (HasVoice(targetUserMonster)) {
				SetEnable(true);
				if (!targetUserMonster.NextLoveLevel.IsDefined()) {
					image.overrideSprite = allOpenedOverrideSprite;
				}
			}
			else {
				SetEnable(false);
			}
		}

		public bool HasVoice(UserMonster userMonster)
		{
			// The stored monster must be set first; a null user monster throws
			// NullReferenceException here.
			return !userMonster.monster.characterVoiceName.IsNullOrEmpty();
		}


		private void SetEnable(bool enable)
		{
			SetImageEnable(enable);
			SetButtonEnable(enable);
		}


		private void SetImageOverrideSprite(bool display)
		{
			if (display) {
				image.overrideSprite = overrideSprite;
			}
			else {
				image.overrideSprite = null;
			}
		}

		private void SetImageEnable(bool enable)
		{
			// Enabled means no override sprite and disabled means the greyed overrideSprite, hence
			// the negation.
			SetImageOverrideSprite(!enable);
		}

		private void SetButtonInteractable(bool interactable)
		{
			GetButton().interactable = interactable;
		}

		private void SetButtonEnable(bool enable)
		{
			// Toggles the component itself rather than interactable, so a disabled button stops
			// reacting to clicks.
			GetButton().enabled = enable;
		}

		// 好感度MAXの場合や☆6以下の場合など台詞が3種類のみの場合も考慮
		private void OnButtonTap()
		{
			if (!HasVoice(targetUserMonster)) {
				return;
			}

			// Commonでランダム
			var commonVoiceTypes = new List<VoiceType>() {
				VoiceType.WaveStart,
				VoiceType.Attack1,
				VoiceType.Attack2,
				VoiceType.DamageSmall,
				VoiceType.DamageMedium,
				VoiceType.DamageLarge,
				VoiceType.GameOver,
				VoiceType.GameClear,
				VoiceType.Skill1,
				VoiceType.Skill2,
				VoiceType.Skill3,
				VoiceType.SkillOther,
			};

			// 好感度アンロック済みならラブラブボイスも含める
			var alreadyUnlockedVoiceTypes = new List<VoiceType>() {
				VoiceType.GeneralNormal1,
				VoiceType.GeneralNormal2,
				VoiceType.GeneralSmile1,
				VoiceType.GeneralSmile2,
				VoiceType.GeneralSad1,
				VoiceType.GeneralSad2,
				VoiceType.GeneralEcstasy1,
				VoiceType.GeneralEcstasy2,
				VoiceType.GeneralShy1,
				VoiceType.GeneralShy2
			};

			var additionalPremiumVoiceType = new List<VoiceType>() {
				VoiceType.PremiumMessage
			};

			var rarity = targetUserMonster.monster.rarity;
			// No next love level unlocks the ten general lines, and rarity 5 or above also adds
			// the premium message, giving lists of 12, 22 or 23 entries.
			if (!targetUserMonster.NextLoveLevel.IsDefined()) {
				if (rarity >= 5) {
					commonVoiceTypes.AddRange(alreadyUnlockedVoiceTypes);
					commonVoiceTypes.AddRange(additionalPremiumVoiceType);
				}
				else {
					commonVoiceTypes.AddRange(alreadyUnlockedVoiceTypes);
				}
			}

			// Random.Range with integers excludes its upper bound, so with 23 entries the index
			// runs from 0 to 22.
			var targetVoiceType = commonVoiceTypes[Random.Range(0, commonVoiceTypes.Count)];
			var audioClip = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(targetUserMonster.monster.GetImageId(), targetVoiceType, false);

			AudioManager.PlayForVoice(audioClip);
		}
	}
}
