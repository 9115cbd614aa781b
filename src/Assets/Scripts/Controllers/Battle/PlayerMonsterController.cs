/*
 * Drives one player monster's battle panel. Initialize must run first: it binds the battle model
 * to the mug shot, skill indicator, element art and effect controller, and it subscribes to the
 * model's progress, recast and penalty events. ApplyBattleSession then restores a saved session's
 * speed, penalty, skill recasts and extra statuses onto that model. The handlers keep the active
 * gauge, bind counter and chanting overlay in step with the model. OnTap opens the shared skill
 * panel for this monster unless taps are blocked or the monster is penalized.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterController : SelririxMonoBehaviour
	{
		/// <summary>
		/// Events start as empty lambdas so they can be invoked without a null check.
		/// </summary>
		public event Action onSelectSkillBefore = () =>
		{
		};
		public event Action onSelectSkillAfter = () =>
		{
		};
		/// <summary>
		/// Passes this controller, the selected viewport point and whether the caller may tap.
		/// </summary>
		public event Action<PlayerMonsterController, Vector3, bool> onSelectSkillOverlayMonsterArea = (me, viewportPointSelected, meCanTap) =>
		{
		};
		public MonsterSkillEffectController playerSkillEffectController;
		public PlayerMonsterSkillIndicatorController playerMonsterSkillIndicatorController;
		public PlayerMonsterMugShotController playerMonsterMugShotController;
		public PlayerMonsterActiveGaugeController playerMonsterActiveGaugeController;
		public PlayerBattleEffectController playerBattleEffectController;
		public GameObject chainStartEffectPrefab;
		public GameObject chainCountEffectPrefab;
		public GameObject bindEffectPrefab;
		public Text bindTurnText;
		public Image activeBarImage;
		public Sprite bindActiveBarSprite;
		public Canvas overlayEffectCanvas;

		private PlayerAllSkillController playerAllSkillController;
		public PlayerMonsterSkillChantingOverlayController playerMonsterSkillChantingOverlayController;

		public GameObject playerMonsterAttackPosePrefab;
		/// <summary>
		/// Mirrors the last value from the model's penalty event; while true, ChangeActiveMode and
		/// OnTap return early.
		/// </summary>
		public bool IsPenalized
		{
			get;
			private set;
		}
		public Image elementFrame;
		public Image elementIcon;

		PlayerBattleMonster playerBattleMonster;
		private PlayerStatusPanelController playerStatusPanelController;

		/// <summary>
		/// Tap gate toggled by ForbidMouseDown and EnableMouseDown and checked first in OnTap.
		/// </summary>
		private bool canMouseDown = true;
		private GameObject bindEffectObject;
		/// <summary>
		/// Holds the running bind loop; ShowBindEffect sets it back to null when the loop ends.
		/// </summary>
		private Coroutine bindEffectCoroutine;
		public void Initialize(PlayerAllSkillController playerAllSkillController, PlayerBattleMonster playerBattleMonster)
		{
			this.playerAllSkillController = playerAllSkillController;
			this.playerBattleMonster = playerBattleMonster;

			var battleIcon = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleIconImage(this.playerBattleMonster.Param.Monster.GetBattleImageId());
			playerMonsterMugShotController.Initialize(this.playerBattleMonster, battleIcon);
			playerMonsterSkillIndicatorController.Initialize(this.playerBattleMonster);
			playerMonsterSkillIndicatorController.onChantOff += HideSkillChantingOverlay;
			playerMonsterSkillIndicatorController.onChantOn += ShowSkillChantingOverlay;

			playerSkillEffectController.onDoCutInAfter += HideSkillChantingOverlayMessage;

			elementIcon.sprite = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadElementIcon(this.playerBattleMonster.Param.Element, true);
			elementFrame.sprite = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadElementFrame(this.playerBattleMonster.Param.Element);

			// Assigning replaces every handler added before Initialize, so outside handlers must
			// subscribe after it runs.
			onSelectSkillBefore = () =>
			{
			};
			onSelectSkillAfter = () =>
			{
			};

			this.playerBattleMonster.onProgressListener += OnProgress;

			// Each skill's recast change reaches the OnChangeRecast(UserSkill, int) overload.
			this.playerBattleMonster.Skills.ForEach(s => s.onChangeRecast += OnChangeRecast);
			this.playerBattleMonster.onPenaltyChangedListener += OnPenaltyChanged;

			// Reuses an existing PlayerBattleEffectController on this object or adds one.
			playerBattleEffectController = GetComponentOrAddComponent<PlayerBattleEffectController>();
			playerBattleEffectController.Initialize(this.playerBattleMonster, this, playerMonsterMugShotController, playerMonsterSkillIndicatorController, playerSkillEffectController, playerMonsterAttackPosePrefab, chainStartEffectPrefab, chainCountEffectPrefab, overlayEffectCanvas);
		}

		public void ApplyBattleSession(MonsterActionManager monsterActionManager, BattleSession battleSession, BattlePlayerMonsterSession battlePlayerMonsterSession, PlayerMonsterTeam playerMonterTeam)
		{
			// Looks up this monster's progress entry by action object type and then by id; Each
			// runs only when an entry is found, so without one the speed and penalty stay
			// unchanged.
			monsterActionManager.FindProgressByActionObjectType(GetMonster().GetActionObjectType())
				.FindOption(l => l.actionObject.Id() == GetMonster().Id())
				.Each(l =>
				{
					l.SetCurrentSpeed(battlePlayerMonsterSession.currentSpeed);
					l.SetPenalty(battlePlayerMonsterSession.restPenartyTime);
				});

			// 再使用待機時間を適用
			GetMonster().Skills.ZipWithIndex().ForEach(l =>
			{
				// Only indices 0 to 2 take saved recasts; a fourth skill would keep its current
				// recast.
				var i = l.Item2;
				if (i == 0)
				{
					l.Item1.SetRecast(battlePlayerMonsterSession.skill1Recast);
				}
				else if (i == 1)
				{
					l.Item1.SetRecast(battlePlayerMonsterSession.skill2Recast);
				}
				else if (i == 2)
				{
					l.Item1.SetRecast(battlePlayerMonsterSession.skill3Recast);
				}
			});

			var extraStatus = battlePlayerMonsterSession.extraStatus;
			var buffs = new List<UniRx.Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>>();
			var debuffs = new List<UniRx.Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>>();
			extraStatus.ForEach(l =>
			{
				// Rebuilds an ability from each saved status, targeted at this monster.
				var abii = new AbilityParameter();
				abii.Bonus = new Rate(l.bonus);
				abii.Duration = l.effectCount;
				abii.EffectPattern = l.effectPattern;
				abii.Element = Elements.GetElement(l.element);
				abii.IsDefenseThrough = l.isDefenseThrough;
				abii.Power = l.power;
				abii.Ability = SkillParameter.GetAbility(l.ability);
				abii.Target = SkillParameter.GetTarget(l.target);
				abii.TargetObject = GetMonster();

				var command = new AddedExtraStatusAbiliityCommand(abii.Ability);
				// The command's duration is overridden with the saved effectCount.
				command.SetOverrideDuration(l.effectCount);

				var pair = new UniRx.Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>(
					abii,
					command
				);
				// Anything whose type is not Buff goes to the debuff list.
				if (command.GetAbilityType() == AbilityType.Buff)
				{
					buffs.Add(pair);
				}
				else
				{
					debuffs.Add(pair);
				}
			});

			//デバフを先にいれるのは、バインド状態の場合にアクティブ空間初期化の表示が行われないように順を立てているため
			debuffs.ForEach(l => l.Item2.Execute(null, l.Item1));
			buffs.ForEach(l => l.Item2.Execute(null, l.Item1));

			// Checked after every status has been applied, so a restored Bind starts the bind
			// display.
			var bind = GetMonster().GetEnableExtraStatus().Find(l => l.AbilityParameter.Ability == SkillParameter.Ability.Bind);

			if (bind != null)
			{
				StartCoroutine(ShowBind());
			}
		}

		/// <summary>
		/// Refreshes the recast lamps, then tries to leave the chanting view.
		/// </summary>
		public void OnChangeRecast(UserSkill skill, int recast)
		{
			playerMonsterSkillIndicatorController.UpdateRecastLamps();
			ChangeActiveMode();
		}

		/// <summary>
		/// Returns to active mode first, then refreshes the active point display.
		/// </summary>
		public void OnChangeRecast()
		{
			ChangeActiveMode();
			playerMonsterSkillIndicatorController.OnChangeActivePoint();
		}

		/// <summary>
		/// The progress rate goes straight to the gauge, and the bind counter is refreshed on every
		/// tick.
		/// </summary>
		public void OnProgress(ActionProgressObject obj, float progressRate)
		{
			playerMonsterActiveGaugeController.ActiveGaugeValue = progressRate;
			ChangeBindTurn();
		}

		/// <summary>
		/// Only clearing the penalty calls ChangeActiveMode; becoming penalized changes no display
		/// here.
		/// </summary>
		public void OnPenaltyChanged(bool penalized)
		{
			IsPenalized = penalized;
			if (!penalized)
			{
				ChangeActiveMode();
			}
		}
		public void OnSkillSelectAfter()
		{
			onSelectSkillAfter();
		}

		public void ShowSkillChantingOverlay()
		{
			playerMonsterSkillChantingOverlayController.SetSilhouetteBaseImage(playerMonsterMugShotController.GetCurrentSprite());
			playerMonsterSkillChantingOverlayController.Show();

			playerMonsterSkillIndicatorController.ShowSkillChantingOverlay();
		}

		/// <summary>
		/// Hides the chanting overlay and clears its silhouette only when the monster is neither
		/// penalized nor bound; otherwise the overlay stays as it is.
		/// </summary>
		public void ChangeActiveMode()
		{
			if (IsPenalized)
			{
				return;
			}
			if (playerBattleMonster.IsBind())
			{
				return;
			}
			playerMonsterSkillIndicatorController.HideSkillChantingOverlay();
			playerMonsterSkillChantingOverlayController.Hide();
			playerMonsterSkillChantingOverlayController.ResetSilhouetteBaseImage();
		}

		/// <summary>
		/// Show turns the message on, so HideMessage must come after it to leave only the
		/// silhouette.
		/// </summary>
		public IEnumerator ChangeNonActiveMode()
		{
			playerMonsterSkillChantingOverlayController.SetSilhouetteBaseImage(playerMonsterMugShotController.GetCurrentSprite());
			playerMonsterSkillIndicatorController.ShowSkillChantingOverlay();
			playerMonsterSkillChantingOverlayController.Show();
			playerMonsterSkillChantingOverlayController.HideMessage();
			yield return null;
		}
		/// <summary>
		/// Steps ChangeNonActiveMode inline so its frames are yielded here, then plays the
		/// medium-damage voice.
		/// </summary>
		public IEnumerator ShowBind()
		{
			StartBindEffect();
			var nonActive = ChangeNonActiveMode();
			while (nonActive.MoveNext())
			{
				yield return nonActive.Current;
			}
			AudioManager.PlayForVoice(ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(GetMonster().Param.Monster.GetImageId(), VoiceType.DamageMedium, false));
		}
		private void StartBindEffect()
		{
			bindEffectCoroutine = StartCoroutine(ShowBindEffect());
		}
		/// <summary>
		/// Checks bind and life once a second. Each pass spawns one effect, waits a second and
		/// destroys it, so the effect can outlast the bind by up to a second.
		/// </summary>
		private IEnumerator ShowBindEffect()
		{
			activeBarImage.overrideSprite = bindActiveBarSprite;
			while (GetMonster().IsBind() && GetMonster().IsAlive())
			{
				// バインドターンの表示
				ChangeBindTurn();

				// エフェクトの作成
				var ef = InstantiateAsChild(bindEffectPrefab);
				yield return new WaitForSeconds(1.0f);
				UnityEngine.Object.Destroy(ef);
			}
			activeBarImage.overrideSprite = null;
			bindEffectCoroutine = null;
		}

		/// <summary>
		/// A bind turn of 0 hides the counter; any other value is shown, e.g. 3 shows "3".
		/// </summary>
		private void ChangeBindTurn()
		{
			var turn = GetMonster().GetBindTurn();
			if (turn == 0)
			{
				bindTurnText.gameObject.SetActive(false);
			}
			else
			{
				bindTurnText.gameObject.SetActive(true);
				bindTurnText.text = "{0}".Formats(GetMonster().GetBindTurn());
			}
		}

		public void HideSkillChantingOverlay()
		{
		}

		public void HideSkillChantingOverlayMessage()
		{
			playerMonsterSkillChantingOverlayController.HideMessage();
		}

		/// <summary>
		/// Blocks OnTap until EnableMouseDown runs.
		/// </summary>
		public void ForbidMouseDown()
		{
			canMouseDown = false;
		}

		public void EnableMouseDown()
		{
			canMouseDown = true;
		}

		/// <summary>
		/// Sets the world-space y and keeps x and z.
		/// </summary>
		public void SetPositionY(float positionY)
		{
			var position = transform.position;
			position.y = positionY;
			transform.position = position;
		}

		/// <summary>
		/// The tap sound and onSelectSkillBefore happen before the shared skill panel is
		/// initialized for this monster.
		/// </summary>
		public void OnTap()
		{
			if (!canMouseDown)
			{
				return;
			}

			if (IsPenalized)
			{
				return;
			}

			var aclip = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattlePlayerTap);
			AudioManager.PlayForSE(aclip);

			onSelectSkillBefore();

			playerAllSkillController.Initialize(this);
		}

		/// <summary>
		/// Cancels only a panel that is open and owned by this monster, so another monster's panel
		/// is left alone.
		/// </summary>
		public void CloseSkillOverlay()
		{
			if (playerAllSkillController.IsOpened && playerAllSkillController.IsOwnedBy(this))
			{
				playerAllSkillController.OnCancel();
			}
		}

		public void OnSelectSkillOverlayMonsterArea(Vector3 viewportPointSelected, bool callerCanTap = false)
		{
			onSelectSkillOverlayMonsterArea(this, viewportPointSelected, callerCanTap);
		}

		/// <summary>
		/// Tests the point against this panel's rect as seen by Camera.main.
		/// </summary>
		public bool ContainsInRect(UnityEngine.Vector3 screenPoint)
		{
			return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPoint, Camera.main);
		}

		public void ChantOffSkillLamps()
		{
			playerMonsterSkillIndicatorController.ChantOffLamps();
		}

		public PlayerBattleMonster GetMonster()
		{
			return playerBattleMonster;
		}

		public PlayerBattleEffectController GetEffectController()
		{
			return playerBattleEffectController;
		}
	}
}
