/*
 * Shows one selectable skill entry. Initialize binds the monster and skill, resets both selection
 * events, fills the name and description, and sets up the embedded lamp at full size. A locked
 * skill shows the lock, with a love-level 2 or 3 note, and is greyed. An unlocked skill shows
 * "使用可能！" if usable, otherwise the turns left, and is lit or greyed to match. Selection flows as
 * follows: a click on a usable skill calls SetSelecting, which raises onSetSelecting.
 * CancelSelecting reverts this, and CommitSelecting raises onCommitSelecting only while selected.
 */
using UnityEngine;
using System.Collections;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Framework;
using System;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{

	[RequireComponent(typeof(RectTransform))]
	public class PlayerSkillController : SelririxMonoBehaviour
	{
		public Text skillNameText;
		public Text skillDescriptionText;
		public Text recastText;
		public Image cantUseColor;
		public PlayerMonsterSkillIndicatorLampController playerMonsterSkillIndicatorLampController;
		public GameObject lockObject;
		public GameObject lockDescriptionLoveLevel2Object;
		public GameObject lockDescriptionLoveLevel3Object;
		public Color cantUseAbilityPointColor;
		public Color defaultAbilityPointColor;
		public int cantUseAbilityPointSize = 22;
		public int defaultAbilityPointSize = 30;

		BattleMonster monster;
		BattleSkill skill;
		bool isSkillSelecting;
		public bool IsSetSelected { get; private set; }

		public event Action<BattleSkill, BattleMonster> onSetSelecting = (skill, who) => {};
		public event Action<BattleSkill, BattleMonster> onCommitSelecting = (skill, who) => {};

		public void Initialize(BattleMonster monster, BattleSkill skill)
		{
			this.monster = monster;
			this.skill = skill;

			// Handlers attached before Initialize are discarded here, so subscribe after each
			// Initialize.
			onSetSelecting = (BattleSkill s, BattleMonster w) => {};
			onCommitSelecting = (BattleSkill s, BattleMonster w) => {};

			isSkillSelecting = true;
			IsSetSelected = false;

			skillNameText.text = this.skill.Skill.name;
			skillDescriptionText.text = this.skill.Skill.description;
			playerMonsterSkillIndicatorLampController.Initialize(skill, false);

			if (skill.Skill.IsLocked()) {
				lockObject.SetActive(true);

				// A required love level other than 2 or 3 shows the lock with neither note.
				if (skill.Skill.GetNecessaryToUnlockLoveLevel() == 2) {
					lockDescriptionLoveLevel2Object.SetActive(true);
					lockDescriptionLoveLevel3Object.SetActive(false);
				}
				else if (skill.Skill.GetNecessaryToUnlockLoveLevel() == 3) {
					lockDescriptionLoveLevel2Object.SetActive(false);
					lockDescriptionLoveLevel3Object.SetActive(true);
				}
				else {
					lockDescriptionLoveLevel2Object.SetActive(false);
					lockDescriptionLoveLevel3Object.SetActive(false);
				}

				recastText.text = string.Empty;

				TurnDeactive();
			}
			else {
				lockObject.SetActive(false);

				if (this.monster.CanSkillAttack(skill)) {
					recastText.text = "使用可能！";
					TurnActive();
				}
				else {
					// With Recast 2, the text reads "再使用可能まであと2ターン", meaning 2 turns until the
					// skill is usable again.
					recastText.text = string.Format("再使用可能まであと{0}ターン", this.skill.Recast);
					TurnDeactive();
				}
			}
		}

		public void DoMove()
		{
			StartCoroutine(Move());
		}

		IEnumerator Move()
		{
			// Rechecks usability every second and repaints the entry. SetSelecting ends the loop.
			// CancelSelecting sets the flag back but does not restart the loop, so DoMove must be
			// called again.
			while (isSkillSelecting) {
				if (monster.CanSkillAttack(skill)) {
					TurnActive();
				}
				else {
					TurnDeactive();
				}

				yield return new WaitForSeconds(1.0f);
			}
		}

		public void OnMouseDown()
		{
			// Clicks on an unusable skill are ignored.
			if (monster.CanSkillAttack(skill)) {
				SetSelecting();
			}
		}

		public void SetSelecting()
		{
			IsSetSelected = true;
			isSkillSelecting = false;
			onSetSelecting(skill, monster);
		}

		public void CancelSelecting()
		{
			IsSetSelected = false;
			isSkillSelecting = true;
		}

		public void CommitSelecting()
		{
			// A commit without a prior SetSelecting, or after CancelSelecting, does nothing.
			if (!IsSetSelected)
				return;

			onCommitSelecting(skill, monster);
		}

		void TurnActive()
		{
			// Usable style: the "can't use" overlay is hidden, and the text uses the default color
			// and size (30 by default, against 22 when unusable).
			this.cantUseColor.gameObject.SetActive(false);
			recastText.color = defaultAbilityPointColor;
			recastText.fontSize = defaultAbilityPointSize;
			this.playerMonsterSkillIndicatorLampController.TurnOn();
		}

		void TurnDeactive()
		{
			this.cantUseColor.gameObject.SetActive(true);
			recastText.color = cantUseAbilityPointColor;
			recastText.fontSize = cantUseAbilityPointSize;
			this.playerMonsterSkillIndicatorLampController.TurnOff();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}
	}
}
