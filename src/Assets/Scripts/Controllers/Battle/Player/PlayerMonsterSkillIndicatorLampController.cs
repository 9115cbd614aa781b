/*
 * Controls one skill lamp. Initialize stores the BattleSkill, loads its mini or full icon from the
 * scene's BattleResourceManager, and gives the image its own copy of the material. TurnOn and
 * TurnOff tint unlocked skills white or dark grey and toggle the lock image. UpdateRecast shows
 * the turns left. When the recast first reaches zero it plays a one-off charge animation. The
 * charged flag blocks a replay until the recast rises again or TurnOff runs.
 */
using UnityEngine;
using System.Collections;
using Selririx.Moefan.Models.Battle;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;
using UnityEngine.UI;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterSkillIndicatorLampController : SelririxMonoBehaviour
	{
		public BattleSkill Skill { get; private set; }
		public bool HasSkill { get { return Skill != null; } }

		public Material visualMaterial;

		public Image enableVisual;
		public CloneTweenPlayer visualCloneTweenPlayer;
		public GameObject skillChargeEffectPrefab;

		public Image lockImage;

		public Text recastText;

		private bool isMini;

		Color activeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		Color nonActiveColor = new Color(0.2f, 0.2f, 0.2f, 1.0f);

		bool charged = false;

		void Awake()
		{
			TurnOff();
		}

		public void Initialize(BattleSkill skill, bool mini = true)
		{
			Skill = skill;
			isMini = mini;

			var skillIcon = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadSkillIcon(skill.Skill, mini);
			enableVisual.sprite = skillIcon;

			if (visualMaterial != null) {
				// Copying the material keeps changes to this image's material from touching the
				// shared asset.
				enableVisual.material = new Material(visualMaterial);
			}

			if (recastText != null) {
				recastText.text = string.Empty;
			}
		}

		public void UpdateRecast()
		{
			if (HasSkill && Skill.Skill.IsUnlocked()) {
				UpdateRecastText();

				if (Skill.Recast == 0) {
					enableVisual.color = activeColor;

					// TurnOn sets charged to true, so a lamp that was just turned on skips the
					// charge effect here.
					if (visualCloneTweenPlayer != null && !charged) {
						charged = true;
						// Unity cannot start a coroutine on an inactive object. charged is still
						// set, so the effect is skipped for this charge.
						if (gameObject.activeInHierarchy)
							StartCoroutine(SkillActiveCoroutine());
					}
				}
				else {
					enableVisual.color = nonActiveColor;
					charged = false;
				}
			}
		}

		void UpdateRecastText()
		{
			if (recastText != null) {
				if (Skill.Recast == 0) {
					recastText.text = string.Empty;
				}
				else {
					// For example, a Recast of 3 shows "3". A Recast of zero leaves the text
					// empty.
					recastText.text = string.Format("{0}", Skill.Recast);
				}
			}
		}

		public void TurnOff()
		{
			// Awake calls this before any skill is set. In that case only the grey tint applies,
			// and SetLockImage does nothing.
			enableVisual.color = nonActiveColor;

			if (HasSkill && Skill.Skill.IsUnlocked()) {
				Debug.Log("turn off: " + Skill.Skill.name);
				UpdateRecastText();

				charged = false;
			}

			SetLockImage();
		}

		public void TurnOn()
		{
			if (HasSkill && Skill.Skill.IsUnlocked()) {
				Debug.Log("turn on: " + Skill.Skill.name);
				enableVisual.color = activeColor;

				charged = true;
			}
			else {
				enableVisual.color = nonActiveColor;
			}

			if (this.recastText != null) {
				// TurnOn clears the recast text even for locked skills.
				this.recastText.text = string.Empty;
			}

			SetLockImage();
		}

		IEnumerator SkillActiveCoroutine()
		{
			if (skillChargeEffectPrefab != null) {
				// The effect instance is passed to AppendChild on this lamp's GameObject.
				var effect = Instantiate<GameObject>(skillChargeEffectPrefab);
				gameObject.AppendChild(effect);
			}

			// Timeline: wait 0.5 s, play "Charge" three times 0.05 s apart, then play "Wait" three
			// times 1 s apart. That is about 2.65 s in total.
			yield return new WaitForSeconds(0.5f);

			visualCloneTweenPlayer.Play("Charge");
			yield return new WaitForSeconds(0.05f);
			visualCloneTweenPlayer.Play("Charge");
			yield return new WaitForSeconds(0.05f);
			visualCloneTweenPlayer.Play("Charge");
			yield return new WaitForSeconds(0.05f);
			visualCloneTweenPlayer.Play("Wait");

			yield return new WaitForSeconds(1.0f);

			visualCloneTweenPlayer.Play("Wait");

			yield return new WaitForSeconds(1.0f);

			visualCloneTweenPlayer.Play("Wait");
		}

		void SetLockImage()
		{
			// Does nothing when there is no lock image or no skill.
			if (lockImage != null && Skill != null) {

				if (Skill.Skill.IsUnlocked()) {
					lockImage.gameObject.SetActive(false);
				}
				else {
					lockImage.gameObject.SetActive(true);
				}
			}
		}
	}
}
