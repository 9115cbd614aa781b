/*
 * Shows the skill panel for one player monster, lets the player pick a skill and, when the skill
 * needs one, an enemy target, then queues that skill with the battle action manager. Initialize
 * binds the skill controllers to the monster's skills, saves the current sibling order and raises
 * the panel. Selection then flows from the skill controllers' events and the enemy team's target
 * event through OnSetSelectingSkill, OnCommitSelectingSkillTarget and OnCommitSelectingSkill. Each
 * phase reorders siblings so the active layer draws on top, and Hide puts back the order saved in
 * Initialize.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers.Battle;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerAllSkillController : SelririxMonoBehaviour
	{
		public PlayerInformationsController playerInformationsController;
		public MonsterActionManager battleActionManager;
		public EnemyTeamController enemyTeamController;
		public List<PlayerSkillController> playerSkillControllers;
		public List<PlayerMonsterController> playerMonsterControllers;
		public GameObject skillTargetInformationWindow;
		public Image playerSkillSelectingBlackboardImage;
		public Image playerTeamBackgroundImage;

		private BattleMonster monster;
		private PlayerMonsterController monsterController;
		private List<BattleSkill> existentSkills;
		private bool canSelectTarget;
		private BattleMonster skillTarget;
		private PlayerAllSkillObjectOrder playerAllSkillObjectOrder;
		private ChainSkill chainSkill;

		public bool IsOpened
		{
			get { return gameObject.activeSelf; }
		}

		private void Start()
		{
			// Once subscribed, a target tap on the enemy team arrives in
			// OnCommitSelectingSkillTarget.
			enemyTeamController.onCommitSelectingSkillTarget += OnCommitSelectingSkillTarget;
		}

		/// <summary>
		/// UseSkill's died listener reads chainSkill, so it must be set before any skill is used.
		/// </summary>
		public void SetChainSkill(ChainSkill chainSkill)
		{
			this.chainSkill = chainSkill;
		}

		public void Initialize(PlayerMonsterController playerMonsterController)
		{
			monsterController = playerMonsterController;
			monster = playerMonsterController.GetMonster();
			existentSkills = new List<BattleSkill>();
			canSelectTarget = false;
			skillTarget = null;

			// skillIdx advances only when a controller is filled, so skills go in order to the
			// first controllers; with 2 skills and 4 controllers, controllers 0 and 1 are shown
			// and 2 and 3 are hidden.
			int skillIdx = 0;
			foreach (var skillController in playerSkillControllers)
			{
				if (monster.Skills.Count > skillIdx)
				{
					skillController.gameObject.SetActive(true);
					BattleSkill skill = monster.Skills[skillIdx++];
					skillController.Initialize(monster, skill);
					skillController.onSetSelecting += OnSetSelectingSkill;
					skillController.onCommitSelecting += OnCommitSelectingSkill;
					existentSkills.Add(skill);
				}
				else
				{
					skillController.gameObject.SetActive(false);
				}
			}

			// The order has to be saved before Show reorders siblings, or SetSiblingAtDefault
			// would restore the selecting order.
			MemorizeObjectOrder();
			Show();

			// This runs after Show has activated the panel, and only controllers with a skill
			// animate.
			foreach (var skillController in playerSkillControllers)
			{
				if (skillController.gameObject.activeSelf)
				{
					skillController.DoMove();
				}
			}
		}

		private void MemorizeObjectOrder()
		{
			playerAllSkillObjectOrder = new PlayerAllSkillObjectOrder(
				playerTeamBackgroundImage,
				playerInformationsController,
				playerMonsterControllers,
				enemyTeamController,
				playerSkillSelectingBlackboardImage);
		}

		/// <summary>
		/// Lower sibling indexes draw first, so the enemy team ends up at the back and the owning
		/// monster's controller ends up on top, above the blackboard.
		/// </summary>
		private void SetSiblingAtSelectingSkill()
		{
			int idx = 0;
			enemyTeamController.transform.SetSiblingIndex(idx++);
			playerTeamBackgroundImage.transform.SetSiblingIndex(idx++);
			playerMonsterControllers.ForEach(c => c.transform.SetSiblingIndex(idx++));
			playerSkillSelectingBlackboardImage.transform.SetSiblingIndex(idx++);
			playerInformationsController.transform.SetSiblingIndex(idx++);
			monsterController.transform.SetSiblingIndex(idx++);
		}

		/// <summary>
		/// While a target is chosen, the enemy team moves above the blackboard so its target icons
		/// stay visible.
		/// </summary>
		private void SetSiblingAtSelectingSkillTarget()
		{
			int idx = 0;
			playerTeamBackgroundImage.transform.SetSiblingIndex(idx++);
			playerInformationsController.transform.SetSiblingIndex(idx++);
			playerMonsterControllers.ForEach(c => c.transform.SetSiblingIndex(idx++));
			playerSkillSelectingBlackboardImage.transform.SetSiblingIndex(idx++);
			enemyTeamController.transform.SetSiblingIndex(idx++);
		}

		private void SetSiblingAtDefault()
		{
			var m = playerAllSkillObjectOrder;
			enemyTeamController.transform.SetSiblingIndex(m.enemyTeamControllerOrderOriginal);
			playerTeamBackgroundImage.transform.SetSiblingIndex(m.playerTeamBackgroundImageOrderOriginal);
			playerInformationsController.transform.SetSiblingIndex(m.playerInformationsControllerOrderOriginal);
			// Each monster controller's list position selects its saved index from the matching
			// position in the snapshot list.
			playerMonsterControllers.ZipWithIndex().ForEach(t => {
				int idx = m.playerMonsterControllerOrderOriginals[t.Item2];
				t.Item1.transform.SetSiblingIndex(idx);
			});
			playerSkillSelectingBlackboardImage.transform.SetSiblingIndex(m.playerSkillSelectingBlackboardImageOrderOriginal);
		}

		public void OnSetSelectingSkill(BattleSkill skill, BattleMonster playerMonster)
		{
			// A targeted skill hides the skill buttons and waits for an enemy tap. Any other skill
			// commits at once, with skillTarget still null from Initialize.
			if (skill.Skill.NeedTarget())
			{
				playerSkillControllers.ForEach(c => c.Hide());
				enemyTeamController.ShowSkillTargetIcons(skill.Skill, playerMonster);
				canSelectTarget = true;
				skillTargetInformationWindow.SetActive(true);
				playerSkillSelectingBlackboardImage.gameObject.SetActive(true);
				SetSiblingAtSelectingSkillTarget();
			}
			else
			{
				CommitSelectingSkill();
			}
		}

		public void OnCommitSelectingSkillTarget(BattleMonster skillTarget)
		{
			// The target is stored before committing so that OnCommitSelectingSkill passes it to
			// UseSkill.
			this.skillTarget = skillTarget;
			CommitSelectingSkill();
		}

		private void CommitSelectingSkill()
		{
			// Every skill controller is asked to commit, and Initialize wired their
			// onCommitSelecting events to OnCommitSelectingSkill.
			playerSkillControllers.ForEach(c => c.CommitSelecting());
		}

		public void OnCommitSelectingSkill(BattleSkill skill, BattleMonster playerMonster)
		{
			// A skill is used only if the monster can use it and it is one of the skills bound in
			// Initialize. The panel closes in both cases.
			if (playerMonster.CanSkillAttack(skill))
			{
				foreach (BattleSkill v in existentSkills)
				{
					if (v == skill)
					{
						UseSkill(v, playerMonster, skillTarget);
					}
				}
				Hide();
			}
			else
			{
				Hide();
			}
		}

		/// <summary>
		/// The target may be null for skills that need none. The listener added here applies a
		/// penalty to the user. If this skill starts a chain and none is running, it queues
		/// chainSkill as its own action before counting the first link. If a chain is already
		/// running, it only adds a link.
		/// </summary>
		public void UseSkill(BattleSkill v, BattleMonster playerMonster, BattleMonster target)
		{
			v.SetChain(chainSkill);
			v.SetTarget(target);
			v.AddOnDiedListener(s => {
				battleActionManager.SetPenalty(playerMonster);
				if (v.Skill.isChainInitiation && !chainSkill.IsChainStarted())
				{				
					battleActionManager.AddActionObject(chainSkill);
					chainSkill.AddChain();
				}
				else if (chainSkill.IsChainStarted())
				{
					chainSkill.AddChain();
				}
			});
			// The skill is queued only after its chain and target are set and the listener is
			// attached.
			battleActionManager.AddActionObject(v);
		}

		public void OnTap()
		{
			// A tap picks a target during target selection, and otherwise closes the panel.
			if (canSelectTarget)
			{
				OnSelectSkillTarget();
			}
			else
			{
				OnCancel();
			}
		}

		public void OnSelectSkillTarget()
		{
			// Viewport coordinates run from 0 to 1 across the camera view, so the enemy team can
			// test them against its monster areas.
			Vector3 mousePoint = GetMouseViewportPoint();
			enemyTeamController.OnSelectSkillOverlayMonsterArea(mousePoint);
		}

		public void OnCancel()
		{
			Hide();
		}

		private void Hide()
		{
			// The check allows Hide to run before Initialize has assigned a monster controller.
			if (monsterController != null)
			{
				monsterController.OnSkillSelectAfter();
			}
			skillTargetInformationWindow.SetActive(false);
			gameObject.SetActive(false);
			enemyTeamController.ActivateNormalTargetIcons();
			enemyTeamController.HideSkillTargetIcons();
			playerSkillSelectingBlackboardImage.gameObject.SetActive(false);
			SetSiblingAtDefault();
		}

		private void Show()
		{
			gameObject.SetActive(true);
			enemyTeamController.DeactivateNormalTargetIcons();
			enemyTeamController.HideSkillTargetIcons();
			playerSkillSelectingBlackboardImage.gameObject.SetActive(true);
			SetSiblingAtSelectingSkill();
		}

		public void OnSelectPlayerArea()
		{
			OnCancel();
			if (monsterController != null)
			{
				Vector3 mousePoint = GetMouseViewportPoint();
				// Hide leaves canSelectTarget unchanged, so the phase that was active before
				// cancelling is passed on with the tap.
				monsterController.OnSelectSkillOverlayMonsterArea(mousePoint, canSelectTarget);
			}
		}

		private Vector3 GetMouseViewportPoint(Camera cam = null)
		{
			// The camera parameter is optional and falls back to the main camera.
			cam = cam ?? Camera.main;
			return cam.ScreenToViewportPoint(Input.mousePosition);
		}

		public bool IsOwnedBy(PlayerMonsterController monsterController)
		{
			// Reference comparison tells which monster this panel is currently serving.
			return this.monsterController == monsterController;
		}

	}
}
