/*
 * Runs a monster enhancement screen in three modes: choosing a base monster, reviewing a preview,
 * and choosing material monsters to consume. The enhancementMode field decides which panels are on
 * screen, which of the home, return and cancel buttons show, and what a cell tap or return does.
 * Choosing a base creates an EnhancementCalculator. Its ordered material list drives the numbered
 * cells, the material slots, the stat and level preview, the exp gauge and the gold check. On
 * execute, the request is sent and local monster storage is rewritten from the reply. A direction
 * prefab then plays, after which the screen either resets or reselects the enhanced monster as
 * base.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.MonsterList.Enhancement;
using Selririx.Moefan.Controllers.Tutorial.SubTutorial.Enhancement;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList
{
    /// <summary>
    /// Start reads the starting world positions of the three panel objects, so they must already
    /// sit where they belong when the scene starts.
    /// </summary>
    public class MonsterEnhancementController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Modes in the order a user usually meets them. A base tap moves SelectBase to
        /// PrepareEnhancement, OnChangeSacrifice moves to SelectMaterial, and OnCommitMaterial or a
        /// return moves back to PrepareEnhancement.
        /// </summary>
        public enum EnhancementMode
        {
            SelectBase,
            PrepareEnhancement,
            SelectMaterial,
        }

        /// <summary>
        /// Base monster preview fields, refilled by UpdateView on every selection change.
        /// </summary>
        public Image iconImage = null;
		public Text nameText = null;
		public Text raceText = null;
		public Text beforeLevelText = null;
		public Text afterLevelText = null;
		public Text addExpText = null;

		public Slider expGauge = null;
        public RectTransform estimateExpGauge = null;

		/// <summary>
		/// Each before, after and plus value is staged with Initialize and shown when UpdateView
		/// calls Render on it, so a value set without a later Render is not displayed.
		/// </summary>
		public ToggleAnimationTextController beforeLifePointText = null;
		public ToggleAnimationTextController afterLifePointText = null;
		public ToggleAnimationTextController lifePointPlusText = null;
		public ToggleAnimationTextController beforeAttackPowerText = null;
		public ToggleAnimationTextController afterAttackPowerText = null;
		public ToggleAnimationTextController attackPowerPlusText = null;
		public ToggleAnimationTextController beforeRecoverPowerText = null;
		public ToggleAnimationTextController afterRecoverPowerText = null;
		public ToggleAnimationTextController recoverPowerPlusText = null;
		public ToggleAnimationTextController beforeSpeedText = null;
		public ToggleAnimationTextController afterSpeedText = null;
		public ToggleAnimationTextController speedPlusText = null;

		/// <summary>
		/// needGoldErrorColor is applied only when the cost is above the gold held; an equal amount
		/// keeps the normal color.
		/// </summary>
		public Text needGoldText = null;
		public Color needGoldNormalColor = Color.white;
		public Color needGoldErrorColor = Color.white;

        public GameObject confirmWindowPrefab = null;
		/// <summary>
		/// Material slots, filled in calculator order by ReorderSacrificeList through an index. A
		/// list shorter than MaxEnhanceMaterialCount would make that indexing throw once that many
		/// materials are picked.
		/// </summary>
		public List<UserMonsterCellController> sacrificeList = null;

        public GameObject directorPrefab = null;

        public SubTutorialEnhancementController subTutorialEnhancementController = null;

        /// 強化実行ボタン
        public Button enhancementExecuteButton = null;

        public Text modeSubText = null;
        public Text modeDescription = null;

        public GameObject userMonsterListPrefab = null;

        public GameObject monsterListObject = null;
        public GameObject monsterEnhancementPrepareObject = null;
        public GameObject monsterEnhancementSelectMaterialPanelObject = null;

        public SkillIconCellController skill1IconCell = null;
        public SkillIconCellController skill2IconCell = null;
        public SkillIconCellController skill3IconCell = null;
        public SkillIconCellController leaderSkillIconCell = null;

        public Button homeButton = null;
        public Button returnButton = null;
        public Button cancelButton = null;

        public Text selectedMaterialCountAndTotal = null;
        public Text selectedMaterialBeforeLevel = null;
        public Text selectedMaterialAfterLevel = null;
        public Text selectedMaterialExp = null;
        public Text currentGold = null;
        /// <summary>
        /// Material cap, checked in OnCellTap and shown as the denominator in the count text.
        /// GetModeDescription states the same limit in its own wording.
        /// </summary>
        private int MaxEnhanceMaterialCount = 10;

        /// <summary>
        /// Panels are hidden by moving them to (0, 100, 0) rather than deactivating them, and
        /// ToggleViewWithMode moves them back to their recorded positions.
        /// </summary>
        private readonly Vector3 InvisiblePosition = Vector3.up * 100;
        /// <summary>
        /// Key under which RenderAnimation stores the enhanced monster's id, read back by the list
        /// callback registered in Initialize.
        /// </summary>
        private readonly string EnhancedTemporaryUserMonsterIdName = "MonsterEnhancedTemporaryUserMonsterIdName";

        /// <summary>
        /// Null means no base is chosen. UpdateView and SetGaugeValue branch on this, and
        /// enhancementCalculator is only set alongside it.
        /// </summary>
        private UserMonsterCellController baseMonster = null;
        private EnhancementCalculator enhancementCalculator = null;
        private MonsterParameterDao monsterParameterDao = null;
        private SubTutorialStatusDao subTutorialStatusDao = null;
        private EnhancementMode enhancementMode = EnhancementMode.SelectBase;
        private UserMonsterListController userMonsterListController = null;
        /// <summary>
        /// Last tapped cell, kept so the next tap can clear its Selected highlight.
        /// </summary>
        private UserMonsterCellController currentMonsterCellController = null;
        /// <summary>
        /// Ids of the filled slots at the moment SelectMaterial was entered. Returning from
        /// SelectMaterial rebuilds the calculator from this snapshot, which discards picks made in
        /// that mode.
        /// </summary>
        private List<long> latestSacrificeListUserMonsterIds = null;
        /// <summary>
        /// Recorded in Start and restored by ToggleViewWithMode when a panel should be visible.
        /// </summary>
        private Vector3 monsterEnhancementPrepareObjectOriginalPosition;
        private Vector3 monsterEnhancementSelectMaterialPanelObjectOriginalPosition;
        private Vector3 monsterListObjectOriginalPosition;

        /// <summary>
        /// Icon polling coroutine currently running, stopped before a new one starts so an older
        /// getter cannot overwrite a newer icon.
        /// </summary>
        private Coroutine setIconImageRoutine = null;

        /// <summary>
        /// The DAOs are created here because Start already needs subTutorialStatusDao.
        /// </summary>
        private void Awake()
        {
            monsterParameterDao = new MonsterParameterDao();
            subTutorialStatusDao = new SubTutorialStatusDao();
        }

        /// <summary>
        /// Positions are read before Initialize because Initialize calls ToggleViewWithMode, which
        /// moves panels to InvisiblePosition; reading afterwards would record the hidden position.
        /// </summary>
        private void Start()
        {
            GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.MonsterList);

            monsterEnhancementPrepareObjectOriginalPosition = monsterEnhancementPrepareObject.transform.position;
            monsterEnhancementSelectMaterialPanelObjectOriginalPosition = monsterEnhancementSelectMaterialPanelObject.transform.position;
            monsterListObjectOriginalPosition = monsterListObject.transform.position;

            // Every slot is set to allow its detail view.
            sacrificeList.ForEach(s => 
            { 
                s.DetailEnable = true; 
            });

            { // normal
                Initialize();
                // The sub tutorial runs until the stored status has finishedEnhancement set; after
                // that, the Tapjoy placement is shown instead.
                if (!subTutorialStatusDao.LoadOrNew().finishedEnhancement)
                {
                    subTutorialEnhancementController.StartSubTutorial();
                }
                else
                {
                    TapjoyPlacementManager.Instance.ShowPlacementByCache(TapjoyPlacementManager.PlacementNames.EnhancementTop);
                }
            }
        }

        /// <summary>
        /// Called when the material slots are opened for editing; it snapshots the current picks so
        /// a return can restore them, then switches the layout.
        /// </summary>
        public void OnChangeSacrifice()
        {
            // Only set slots contribute, in slot order, which matches calculator order because
            // ReorderSacrificeList fills slots by index.
            latestSacrificeListUserMonsterIds = sacrificeList.Filter(s => s.IsSet()).Map(s => s.WrappedUserMonster.UserMonster.id);
            enhancementMode = EnhancementMode.SelectMaterial;
            ToggleViewWithMode();
        }

        /// <summary>
        /// Builds the monster list on the first call only, then clears the calculator, base, slots
        /// and material numbers and goes back to SelectBase. Called from Start and again after an
        /// enhancement; each call registers another back key action.
        /// </summary>
        private void Initialize()
        {
            if (userMonsterListController == null)
            {
                // The list is created and wired once, so its callbacks keep pointing at this
                // controller for its whole life.
                userMonsterListController = InstantiateAsChild(userMonsterListPrefab).GetComponent<UserMonsterListController>();
                monsterListObject.AppendChild(userMonsterListController.gameObject);
                // On this callback the list first makes fairy and skill heart cells unselectable.
                // If an id is stored under the temporary key and a cell with that id exists, it
                // clears the current base and taps that cell so it becomes the base again.
                userMonsterListController.Initialize(UserMonsterListController.FilterMode.Enhancement, () => { }, () =>
                {
                    SetActiveFairyAndSkillHeart(false);

                    // 強化直後から下がってくる時はここからくる
                    var wrappedLong = MemoryStorageManager.Instance.PopLoad<long>(EnhancedTemporaryUserMonsterIdName);
                    if (wrappedLong.IsDefined())
                    {
                        var id = wrappedLong.Get();
                        var newController = userMonsterListController.Cells.Find(l => l.WrappedUserMonster.UserMonster.id == id);
                        if (newController != null)
                        {                            
                            ChangeBase();
                            OnCellTap(newController);
                        }
                    }
                }, OnCellTap);
            }

            // Slots are cleared before the calculator is dropped so no slot shows a material that
            // is no longer selected.
            ResetSacrificeList();
            latestSacrificeListUserMonsterIds = new List<long>();

            // Material cells lose their numbers before the calculator holding them is discarded;
            // otherwise they would keep showing a stale order.
            if (enhancementCalculator != null)
            {
                foreach (var monsterCellController in enhancementCalculator.GetSacrificeMonsters())
                {
                    monsterCellController.NumberChecked = false;
                }
                enhancementCalculator = null;
            }
            if (baseMonster != null)
            {
                baseMonster.BaseChecked = false;
                baseMonster.Selected = false;
            }

            baseMonster = null;

            // With baseMonster now null, this zero-fills the preview and also applies the
            // SelectBase layout.
            CalcMonsterExp();

            enhancementExecuteButton.interactable = false;

            ResetSkills();

            enhancementMode = EnhancementMode.SelectBase;
            ToggleViewWithMode();

            // The back key runs the same return logic as the on-screen return button.
            AndroidBackKeyManager.Instance.PushBackKeyAction(() =>
            {
                DoOnReturn();
            });
        }

        private void ResetSacrificeList()
        {
            sacrificeList.ForEach(s => s.UnSet());
        }

        /// <summary>
        /// Fairy (plus category) and skill heart cells can only be materials. They are disabled
        /// while a base is being picked and enabled once a base exists.
        /// </summary>
        private void SetActiveFairyAndSkillHeart(bool active)
        {
            userMonsterListController.Cells.ForEach(f =>
            {
                if (f.WrappedUserMonster.Monster.IsCategoryPlus() || f.WrappedUserMonster.Monster.IsCategorySkillHeartOrAllSkillHeart())
                {
                    f.SelectEnable = active;
                }
            });
        }

        /// <summary>
        /// Uses the same category test as SetActiveFairyAndSkillHeart, so a cell that cannot be a
        /// base is exactly one that is disabled during base selection.
        /// </summary>
        private bool IsFairyOrSkillHeart(UserMonsterCellController monsterCellController)
        {
            var monster = monsterCellController.WrappedUserMonster.Monster;
            if (monster.IsCategoryPlus() || monster.IsCategorySkillHeartOrAllSkillHeart())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops the base and all materials and returns to SelectBase. Unlike Initialize, it reads
        /// enhancementCalculator without a null check, so it needs a base to have been chosen.
        /// </summary>
        public void ChangeBase()
        {
            ResetSacrificeList();

            // 前に選択していたベースの強化を解除
            foreach (var monsterCellController in enhancementCalculator.GetSacrificeMonsters())
            {
                monsterCellController.NumberChecked = false;
            }
            enhancementCalculator = null;
            // フラグを戻す
            userMonsterListController.Cells.ForEach(f => f.SelectEnable = true);
            if (baseMonster != null)
            {
                baseMonster.BaseChecked = false;
                baseMonster.Selected = false;
            }
            baseMonster = null;

            latestSacrificeListUserMonsterIds = new List<long>();

            CalcMonsterExp();
            SetActiveFairyAndSkillHeart(false);

            enhancementExecuteButton.interactable = false;

            ResetSkills();
            enhancementMode = EnhancementMode.SelectBase;
            ToggleViewWithMode();
        }

        /// <summary>
        /// Button entry point for changing the base.
        /// </summary>
        public void OnChangeBase()
        {
            ChangeBase();
        }

		/// <summary>
		/// Button entry point for a return.
		/// </summary>
		public void OnReturn()
		{
            // 最後に入ったバックキーアクションを外す
            AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
            // DoOnReturn registers a new back key action whenever it stays on this screen, so
            // removing one first keeps the count from growing with each tap.
            DoOnReturn();
		}


        private void DoOnReturn()
        {
            // SelectBase leaves the screen, PrepareEnhancement goes back to base selection, and
            // SelectMaterial rolls back to the snapshot taken on entry.
            switch (enhancementMode)
            {
                case EnhancementMode.SelectBase:
                    GoToHome();
                    break;

                // This branch needs a back key action because the screen stays open.
                case EnhancementMode.PrepareEnhancement:

                    // 選択1まで戻ったタイミングから戻れるように。
                    AndroidBackKeyManager.Instance.PushBackKeyAction(() =>
                    {
                        DoOnReturn();
                    });

                    ChangeBase();
                    break;

                // This branch also stays on the screen and so registers another back key action.
                case EnhancementMode.SelectMaterial:

                    // 選択2から最後まで戻ったタイミングのリターン処理
                    AndroidBackKeyManager.Instance.PushBackKeyAction(() =>
                    {
                        DoOnReturn();
                    });

                    // 前回強化画面に来るまでの状態をもとに戻す
                    enhancementCalculator.GetSacrificeMonsters().Map(s => s.WrappedUserMonster.UserMonster.id).ForEach(sacrificeMonsterId =>
                    {
                        foreach (var c in userMonsterListController.Cells)
                        {
                            if (c.WrappedUserMonster.UserMonster.id == sacrificeMonsterId)
                            {
                                c.NumberChecked = false;
                                enhancementCalculator.RemoveSacrifice(c);
                                break;
                            }
                        }
                    });
                    // Ids whose cell is no longer in the list are skipped, because the inner loop
                    // only acts on a match.
                    latestSacrificeListUserMonsterIds.ForEach(latestSacrificeListUserMonsterId =>
                    {
                        foreach (var c in userMonsterListController.Cells)
                        {
                            if (c.WrappedUserMonster.UserMonster.id == latestSacrificeListUserMonsterId)
                            {
                                c.NumberChecked = true;
                                enhancementCalculator.AddSacrifice(c);
                                break;
                            }
                        }
                    });
                    // Slots are rebuilt from the restored calculator before the mode changes, so
                    // the preview shows the restored picks.
                    ReorderSacrificeList();
                    // The mode is set before CalcMonsterExp because UpdateView ends with
                    // ToggleViewWithMode, which applies the layout for this mode.
                    enhancementMode = EnhancementMode.PrepareEnhancement;
                    CalcMonsterExp();
                    break;

                default:
                    // An unknown mode value throws instead of leaving the screen in an undefined
                    // state.
                    throw new InvalidEnumArgumentException();
            }
        }

		/// <summary>
		/// Keeps the current picks and only switches the layout; the preview was already refreshed
		/// on each tap.
		/// </summary>
		public void OnCommitMaterial()
		{
            enhancementMode = EnhancementMode.PrepareEnhancement;
            ToggleViewWithMode();
		}

        /// <summary>
        /// Clears all four icon cells, including the leader skill cell that SetSkills fills
        /// separately.
        /// </summary>
        private void ResetSkills()
        {
            var skillIconCellControllers = new List<SkillIconCellController> { skill1IconCell, skill2IconCell, skill3IconCell, leaderSkillIconCell };
            foreach (var skillIconCellController in skillIconCellControllers)
            {
                skillIconCellController.Reset();
            }
        }

        /// <summary>
        /// Skills go to the three skill cells by position, and a null entry leaves its cell reset.
        /// More than three skills would index past the cell list.
        /// </summary>
        private void SetSkills(UserMonsterCellController userMonsterCellController)
        {
            ResetSkills();
            var skills = userMonsterCellController.WrappedUserMonster.Skills;
            var skillIconCellControllers = new List<SkillIconCellController> { skill1IconCell, skill2IconCell, skill3IconCell };

            // The loop bound comes from the skill list, so fewer than three skills leaves the
            // remaining cells empty.
            for (int i = 0; i < skills.Count; i++)
            {
                if (skills[i] != null)
                {
                    SetSkill(skillIconCellControllers[i], skills[i]);
                }
            }

            // The leader skill is optional and fills its own cell only when defined.
            var wrappedLeaderSkill = userMonsterCellController.WrappedUserMonster.LeaderSkill;
            if (wrappedLeaderSkill.IsDefined())
            {
                SetSkill(leaderSkillIconCell, wrappedLeaderSkill.Get(), true);
            }
        }

        /// <summary>
        /// The level text is hidden for a leader skill and for a locked skill; every other skill
        /// shows its level.
        /// </summary>
        private void SetSkill(SkillIconCellController skillIconCellController, UserSkill userSkill, bool isLeaderSkill = false)
        {
            skillIconCellController.SetSkill(userSkill);
            skillIconCellController.SetLevel(userSkill.level);
            if (isLeaderSkill) skillIconCellController.ShowLevelText = false;
            if (userSkill.IsLocked()) skillIconCellController.ShowLevelText = false;
        }

        /// <summary>
        /// Tap handler for list cells. The highlight always moves to the tapped cell. The mode then
        /// decides the rest: in SelectBase it picks the base, in SelectMaterial it toggles a
        /// material, and in PrepareEnhancement it does nothing beyond highlighting and refreshing.
        /// </summary>
        public void OnCellTap(UserMonsterCellController monsterCellController)
        {
            // Only one cell keeps the Selected highlight at a time.
            if (currentMonsterCellController != null)
            {
                currentMonsterCellController.Selected = false;
            }
            currentMonsterCellController = monsterCellController;
            currentMonsterCellController.Selected = true;

            switch (enhancementMode)
            {
                case EnhancementMode.SelectBase:
                    // A first base pick rejects fairy and skill heart cells, then creates a fresh
                    // calculator around the tapped cell.
                    if (baseMonster == null)
                    {
                        // フェアリー、ハート禁止
                        if (IsFairyOrSkillHeart(monsterCellController)) return;

                        enhancementCalculator = new EnhancementCalculator(monsterCellController);
                        baseMonster = monsterCellController;
                        baseMonster.BaseChecked = true;

                        SetSkills(baseMonster);
                        // The getter is polled each frame until the cell has loaded its sprite.
                        SetIconImage(() => baseMonster.IsSetIconImage
                            ? new Some<Sprite>(baseMonster.GetSprite())
                            : (Option<Sprite>)new None<Sprite>());

                        currentMonsterCellController = monsterCellController;

                        // Every cell except the base that is protected or is the user's leader
                        // becomes unselectable, so it cannot be offered as material.
                        userMonsterListController.Cells.ForEach(f =>
                        {
                            if (f.WrappedUserMonster.UserMonster.id != baseMonster.WrappedUserMonster.UserMonster.id)
                            {
                                // ロックマークの付いているものは選択禁止
                                // リーダーの子は選択禁止
                                if (f.WrappedUserMonster.UserMonster.protection ||
                                    f.WrappedUserMonster.UserMonster.id == UserDataManager.Instance.CurrentUser.leaderUserMonsterId)
                                {
                                    f.SelectEnable = false;
                                }
                            }
                        });

                        // Once a base exists, fairy and skill heart cells become pickable as
                        // materials.
                        SetActiveFairyAndSkillHeart(true);

                        // 強化準備に移行する
                        enhancementMode = EnhancementMode.PrepareEnhancement;
                    }
                    else if (monsterCellController == baseMonster)
                    {
                        // Tapping the base again clears it. The early return skips the trailing
                        // CalcMonsterExp because ChangeBase already refreshed the view.
                        ChangeBase();
                        return;
                    }
                    break;
                case EnhancementMode.SelectMaterial:
                    // The base, the leader and protected monsters are ignored as materials even if
                    // their cell is tapped.
                    if (monsterCellController.BaseChecked ||
                        monsterCellController.WrappedUserMonster.UserMonster.id == UserDataManager.Instance.CurrentUser.leaderUserMonsterId ||
                        monsterCellController.WrappedUserMonster.UserMonster.protection)
                    {
                        return;
                    }

                    // A second tap on a picked material removes it. The remaining materials are
                    // renumbered and the slots rebuilt, and execute is disabled once none are
                    // left.
                    if (enhancementCalculator.ExistsSacrifice(monsterCellController))
                    {
                        enhancementCalculator.RemoveSacrifice(monsterCellController);
                        monsterCellController.NumberChecked = false;
                        ReorderMonsterListNumberChecked();
                        ReorderSacrificeList();
                        if (enhancementCalculator.SacrificeCount() < 1)
                        {
                            enhancementExecuteButton.interactable = false;
                        }
                    }
                    else
                    {
                        // At the cap, a further pick only shows an alert and the selection stays
                        // unchanged.
                        if (enhancementCalculator.SacrificeCount() >= MaxEnhanceMaterialCount)
                        {
                            GlobalMenuManager.Instance.OpenAlertPopupWindow("確認", "これ以上選択できません。");
                        }
                        else
                        {
                            // A new material goes to the end of the calculator order, so it takes
                            // the highest number.
                            enhancementCalculator.AddSacrifice(monsterCellController);
                            monsterCellController.NumberChecked = true;
                            ReorderMonsterListNumberChecked();
                            ReorderSacrificeList();
                            enhancementExecuteButton.interactable = true;
                        }
                    }
                    break;
                default:
                    break;
            }

            // Every tap that does not return early refreshes the preview, gauge and layout.
            CalcMonsterExp();
        }

        /// <summary>
        /// Materials get 1-based numbers in calculator order. Example: after picking A, B and C
        /// they show 1, 2 and 3; removing B renumbers C to 2, and B had its number cleared by the
        /// caller.
        /// </summary>
        private void ReorderMonsterListNumberChecked()
        {
            enhancementCalculator.GetSacrificeMonsters().ZipWithIndex().ForEach(t => { t.Item1.SetNumber(t.Item2 + 1); });
        }

        /// <summary>
        /// Rebuilds the slots from the calculator order and tags each slot with the skill-up type
        /// it would give. Base skills are looked up once here and passed to the three-argument
        /// overload.
        /// </summary>
        private void ReorderSacrificeList()
        {
            var baseSkills = baseMonster.WrappedUserMonster.GetSkillsBeingAbleToLevelUpByEnhancement();
            ResetSacrificeList();

            enhancementCalculator.GetSacrificeMonsters().ZipWithIndex().ForEach(sacrifice =>
            {
                var sacrificeWrappedUserMonster = sacrifice.Item1.WrappedUserMonster;
                var sacrificeMonsterCellController = sacrificeList[sacrifice.Item2];
                sacrificeMonsterCellController.SkillUpTypeInfo = CalcSkillLevelUpType(baseMonster.WrappedUserMonster, sacrificeWrappedUserMonster, baseSkills);
                sacrificeMonsterCellController.InfoType = UserMonsterCellController.Info.Level;
                sacrificeMonsterCellController.SetMonster(sacrificeWrappedUserMonster);
                sacrificeMonsterCellController.LoadImage();
            });
        }

        /// <summary>
        /// Overload that fetches the base's levelable skills itself, used by LevelMaxValidation for
        /// one material at a time.
        /// </summary>
        private SkillUpInfoController.SkillUpType CalcSkillLevelUpType(WrappedUserMonster baseUserMonster, WrappedUserMonster sacrificeWrappedUserMonster)
        {
            var baseSkills = baseUserMonster.GetSkillsBeingAbleToLevelUpByEnhancement();
            return CalcSkillLevelUpType(baseUserMonster, sacrificeWrappedUserMonster, baseSkills);
        }

        /// <summary>
        /// Rules: an AllSkillHeart material is always Fixing; a SkillHeart material is Fixing only
        /// when its element matches the base, and otherwise None. Any other material is Probability
        /// when one of its skills shares a groupId with a levelable base skill. Example: a fire
        /// SkillHeart on a water base gives None.
        /// </summary>
        private SkillUpInfoController.SkillUpType CalcSkillLevelUpType(WrappedUserMonster baseUserMonster, WrappedUserMonster sacrificeWrappedUserMonster, List<UserSkill> baseSkills)
        {
            // オールスキルハート固定
            if (sacrificeWrappedUserMonster.UserMonster.monster.GetCategory() == Monster.Category.AllSkillHeart)
            {
                return SkillUpInfoController.SkillUpType.Fixing;
            }

            if (sacrificeWrappedUserMonster.UserMonster.monster.GetCategory() == Monster.Category.SkillHeart)
            {
                if (sacrificeWrappedUserMonster.UserMonster.monster.GetElement() == baseUserMonster.UserMonster.monster.GetElement())
                {
                    return SkillUpInfoController.SkillUpType.Fixing;
                }
            }
            else
            {
                // ベースが同じスキルを持っている場合
                foreach (var sacrificeSkill in sacrificeWrappedUserMonster.Skills)
                {
                    // baseSkills holds only skills that enhancement can still raise, so a shared
                    // group whose base skill cannot level gives no match.
                    if (baseSkills.Any(h => h.skill.groupId == sacrificeSkill.skill.groupId))
                    {
                        return SkillUpInfoController.SkillUpType.Probability;
                    }
                }
            }
            return SkillUpInfoController.SkillUpType.None;
        }

        /// <summary>
        /// Shows picked and maximum counts, such as 3/10, with 0 while no calculator exists.
        /// </summary>
        private void SetSelectedMaterialCountAndTotal()
        {
            selectedMaterialCountAndTotal.text = "{0}/{1}"
                .Formats(enhancementCalculator == null ? 0 : enhancementCalculator.SacrificeCount(), MaxEnhanceMaterialCount);
        }

        /// <summary>
        /// Wrapper kept as the refresh entry point; it only calls UpdateView.
        /// </summary>
        private void CalcMonsterExp()
        {
            UpdateView();
        }

		/// <summary>
		/// Fills every preview field, either with zeros when no base is chosen or from the
		/// calculator. It then renders the stat texts, updates the gauge and reapplies the layout,
		/// so any refresh also moves panels to match the current mode.
		/// </summary>
		private void UpdateView()
		{
			// ベースが選択されていない場合は初期化しておく

            if (baseMonster == null)
			{
				// Clearing overrideSprite removes the previous base's icon.
				iconImage.overrideSprite = null;
				nameText.text = string.Empty;
				raceText.text = string.Empty;
				beforeLevelText.text = "{0}".Formats(0);
				afterLevelText.text = "{0}".Formats(0);
				addExpText.text = "+{0}".Formats(0);

                beforeLifePointText.Initialize(ToValueText(0));
                afterLifePointText.Initialize(ToValueText(0));
                lifePointPlusText.Initialize("+0");

                beforeAttackPowerText.Initialize(ToValueText(0));
                afterAttackPowerText.Initialize(ToValueText(0));
                attackPowerPlusText.Initialize("+0");

                beforeRecoverPowerText.Initialize(ToValueText(0));
                afterRecoverPowerText.Initialize(ToValueText(0));
                recoverPowerPlusText.Initialize("+0");

                beforeSpeedText.Initialize(ToValueText(0));
                afterSpeedText.Initialize(ToValueText(0));
                speedPlusText.Initialize("+0");

                needGoldText.text = "{0}".Formats(0);

				needGoldText.color = needGoldNormalColor;

                // The zeroed branch still shows the user's real gold.
                currentGold.text = NumberUtil.ToStringWithComma(UserDataManager.Instance.CurrentUser.DisplayableGold);

                selectedMaterialBeforeLevel.text = "0";
                selectedMaterialAfterLevel.text = "0";
                selectedMaterialExp.text = "EXP +0";
            }
			else
			{

				// 必要な情報を取得
				var baseUserMonster = enhancementCalculator.Base.WrappedUserMonster;
				// The calculator supplies the predicted post-enhancement monster and the plus
				// values that the materials alone contribute.
				var afterUserMonster = enhancementCalculator.GetAfterExistentUserMonster();
				var afterSacrificePlus = enhancementCalculator.GetAfterEnhancementSacrificePlus();

                SetIconImage(() => baseMonster.IsSetIconImage
                    ? new Some<Sprite>(baseMonster.GetSprite())
                    : (Option<Sprite>)new None<Sprite>());

                nameText.text = "{0}".Formats(baseUserMonster.UserMonster.monster.name);
                // The race is shown only for the Normal category; other categories get an empty
                // string.
                raceText.text = baseUserMonster.UserMonster.monster.GetCategory() == Monster.Category.Normal ?
                    "({0})".Formats(baseUserMonster.UserMonster.monster.race)
                    : string.Empty;

                // A level at the maximum is shown as MAX in both the preview panel and the
                // material panel, rather than as a number.
                if (baseUserMonster.IsLevelMax())
                {
                    beforeLevelText.text = "MAX";
                    selectedMaterialBeforeLevel.text = "MAX";
                }
				else
				{
					beforeLevelText.text = "{0}".Formats(baseUserMonster.UserMonster.level);
					selectedMaterialBeforeLevel.text = "{0}".Formats(baseUserMonster.UserMonster.level);
				}

				if (afterUserMonster.IsLevelMax())
                {
					afterLevelText.text = "MAX";
					selectedMaterialAfterLevel.text = "MAX";
                }
				else
				{
					afterLevelText.text = "{0}".Formats(afterUserMonster.UserMonster.level);
					selectedMaterialAfterLevel.text = "{0}".Formats(afterUserMonster.UserMonster.level);
				}

                // The same total exp, formatted with commas, feeds both the preview and the
                // material panel.
                addExpText.text = "+{0}".Formats(NumberUtil.ToStringWithComma(enhancementCalculator.GetTotalExp()));
                
				selectedMaterialExp.text = "EXP +{0}".Formats(NumberUtil.ToStringWithComma(enhancementCalculator.GetTotalExp()));

				// 生命力
                if (baseUserMonster.UserMonster.lifePointPlus > 0)
                {
                    beforeLifePointText.Initialize(ToValueText(baseUserMonster.LifePoint), ToPlusValueText(baseUserMonster.LifePointPlusPower));
                }
                else
                {
                    beforeLifePointText.Initialize(ToValueText(baseUserMonster.LifePoint));
                }

                if (afterUserMonster.UserMonster.lifePointPlus > 0)
                {
                    afterLifePointText.Initialize(ToValueText(afterUserMonster.LifePoint), ToPlusValueText(afterUserMonster.LifePointPlusPower));
                }
                else
                {
                    afterLifePointText.Initialize(ToValueText(afterUserMonster.LifePoint));
                }

                // The plus text pairs the predicted total plus value with the portion coming from
                // the materials.
                lifePointPlusText.Initialize("+{0}".Formats(afterUserMonster.UserMonster.lifePointPlus), "+{0}".Formats(afterSacrificePlus.lifePointPlus));

                // 攻撃力
                if (baseUserMonster.UserMonster.attackPowerPlus > 0)
                {
                    beforeAttackPowerText.Initialize(ToValueText(baseUserMonster.AttackPower), ToPlusValueText(baseUserMonster.AttackPowerPlusPower));
                }
                else
                {
                    beforeAttackPowerText.Initialize(ToValueText(baseUserMonster.AttackPower));
                }

                if (afterUserMonster.UserMonster.attackPowerPlus > 0)
                {
                    afterAttackPowerText.Initialize(ToValueText(afterUserMonster.AttackPower), ToPlusValueText(afterUserMonster.AttackPowerPlusPower));
                }
                else
                {
                    afterAttackPowerText.Initialize(ToValueText(afterUserMonster.AttackPower));
                }

                attackPowerPlusText.Initialize("+{0}".Formats(afterUserMonster.UserMonster.attackPowerPlus), "+{0}".Formats(afterSacrificePlus.attackPowerPlus));

                // 回復力
                if (baseUserMonster.UserMonster.curePowerPlus > 0)
                {
                    beforeRecoverPowerText.Initialize(ToValueText(baseUserMonster.CurePower), ToPlusValueText(baseUserMonster.CurePowerPlusPower));
                }
                else
                {
                    beforeRecoverPowerText.Initialize(ToValueText(baseUserMonster.CurePower));
                }

                if (afterUserMonster.UserMonster.curePowerPlus > 0)
                {
                    afterRecoverPowerText.Initialize(ToValueText(afterUserMonster.CurePower), ToPlusValueText(afterUserMonster.CurePowerPlusPower));
                }
                else
                {
                    afterRecoverPowerText.Initialize(ToValueText(afterUserMonster.CurePower));
                }

                recoverPowerPlusText.Initialize("+{0}".Formats(afterUserMonster.UserMonster.curePowerPlus), "+{0}".Formats(afterSacrificePlus.curePowerPlus));


                // 素早さ
                if (baseUserMonster.UserMonster.speedPlus > 0)
                {
                    beforeSpeedText.Initialize(ToValueText(baseUserMonster.Speed), ToPlusValueText(baseUserMonster.SpeedPlusPower));
                }
                else
                {
                    beforeSpeedText.Initialize(ToValueText(baseUserMonster.Speed));
                }

                if (afterUserMonster.UserMonster.speedPlus > 0)
                {
                    afterSpeedText.Initialize(ToValueText(afterUserMonster.Speed), ToPlusValueText(afterUserMonster.SpeedPlusPower));
                }
                else
                {
                    afterSpeedText.Initialize(ToValueText(afterUserMonster.Speed));
                }

                speedPlusText.Initialize("+{0}".Formats(afterUserMonster.UserMonster.speedPlus), "+{0}".Formats(afterSacrificePlus.speedPlus));

                // 必要資金
                var userGold = UserDataManager.Instance.CurrentUser.gold;
                var needGold = enhancementCalculator.GetTotalNeedGold();

				// 選択している必要資金が所持資金を超えているかどうか
				if (needGold > userGold)
				{
					needGoldText.color = needGoldErrorColor;
				}
				else
				{
					needGoldText.color = needGoldNormalColor;
				}

				needGoldText.text = NumberUtil.ToStringWithComma(enhancementCalculator.GetTotalNeedGold());
                currentGold.text = NumberUtil.ToStringWithComma(UserDataManager.Instance.CurrentUser.DisplayableGold);
			}

            // 各パラメータをアニメーションさせ、UI反映させる
            beforeLifePointText.Render();
            afterLifePointText.Render();
            beforeAttackPowerText.Render();
            afterAttackPowerText.Render();
            beforeRecoverPowerText.Render();
            afterRecoverPowerText.Render();
            beforeSpeedText.Render();
            afterSpeedText.Render();
            lifePointPlusText.Render();
            attackPowerPlusText.Render();
            recoverPowerPlusText.Render();
            speedPlusText.Render();

            SetGaugeValue();
			ToggleViewWithMode();
		}

        /// <summary>
        /// SelectBase shows only the list, PrepareEnhancement only the preview panel, and
        /// SelectMaterial shows the list together with the material panel. Each mode shows exactly
        /// one of the home, return and cancel buttons.
        /// </summary>
        private void ToggleViewWithMode()
        {

            switch (enhancementMode)
            {
                case EnhancementMode.SelectBase:
                    monsterEnhancementPrepareObject.transform.position = InvisiblePosition;
                    monsterEnhancementSelectMaterialPanelObject.transform.position = InvisiblePosition;
                    monsterListObject.transform.position = monsterListObjectOriginalPosition;

                    homeButton.gameObject.SetActive(true);
                    returnButton.gameObject.SetActive(false);
                    cancelButton.gameObject.SetActive(false);
                    break;

                case EnhancementMode.PrepareEnhancement:
                    monsterEnhancementPrepareObject.transform.position = monsterEnhancementPrepareObjectOriginalPosition;
                    monsterEnhancementSelectMaterialPanelObject.transform.position = InvisiblePosition;
                    monsterListObject.transform.position = InvisiblePosition;

                    homeButton.gameObject.SetActive(false);
                    returnButton.gameObject.SetActive(true);
                    cancelButton.gameObject.SetActive(false);
                    break;

                case EnhancementMode.SelectMaterial:
                    monsterEnhancementPrepareObject.transform.position = InvisiblePosition;
                    monsterEnhancementSelectMaterialPanelObject.transform.position = monsterEnhancementSelectMaterialPanelObjectOriginalPosition;
                    monsterListObject.transform.position = monsterListObjectOriginalPosition;

                    homeButton.gameObject.SetActive(false);
                    returnButton.gameObject.SetActive(false);
                    cancelButton.gameObject.SetActive(true);
                    break;

                default:
                    throw new InvalidEnumArgumentException();
            }

            // The title, description and count text are refreshed on every layout change.
            modeSubText.text = GetModeSubText();
            modeDescription.text = GetModeDescription();

            SetSelectedMaterialCountAndTotal();
        }

        /// <summary>
        /// Plain number text with no separators, unlike the comma-formatted exp and gold.
        /// </summary>
        private string ToValueText(long value)
        {
            return "{0}".Formats(value);
        }

        /// <summary>
        /// Same as ToValueText with a leading plus sign.
        /// </summary>
        private string ToPlusValueText(long value)
        {
            return "+{0}".Formats(value);
        }

        /// <summary>
        /// With no base, the gauge is empty and the estimate bar matches it. With a base, the gauge
        /// is full by default, which is the result when there is no next level. Otherwise it runs
        /// from the current level's exp to the next level's exp and shows the base's exp.
        /// </summary>
        private void SetGaugeValue()
        {
            if (baseMonster == null)
            {
                expGauge.minValue = 0;
                expGauge.maxValue = 1;
                expGauge.value = 0;
                estimateExpGauge.anchorMax = expGauge.fillRect.anchorMax;
            }
            else
            {
                var currentLevel = enhancementCalculator.Base.WrappedUserMonster.GetCurrentLevel();
                var nextLevel = enhancementCalculator.Base.WrappedUserMonster.GetNextLevel();

                expGauge.minValue = 0;
                expGauge.maxValue = 1;
                expGauge.value = 1;

                // Each runs the body only when a next level exists.
                nextLevel.Each(l =>
                {
                    long baseUserMonsterExp = enhancementCalculator.Base.WrappedUserMonster.UserMonster.exp;
                    expGauge.minValue = currentLevel.exp;
                    expGauge.maxValue = l.exp;
                    expGauge.value = baseUserMonsterExp;

                    // 強化後の値を一時的にセットしてfillRectの位置を取得し、元の値に戻す
                    var oldValue = expGauge.value;
                    // Temporarily sets the predicted exp, capped at the next level's exp, to read
                    // where the fill would end. Example: range 100 to 200, base exp 150, gained
                    // exp 80 gives min(230, 200) = 200, a full estimate bar, and then the value
                    // returns to 150.
                    expGauge.value = Mathf.Min(baseUserMonsterExp + enhancementCalculator.GetTotalExp(), l.exp);

                    // Reads the fill anchor the slider computed for the temporary value, then the
                    // real value is put back.
                    estimateExpGauge.anchorMax = expGauge.fillRect.anchorMax;
                    expGauge.value = oldValue;
                });
            }
        }

        /// <summary>
        /// Checks, in order, that a base exists, that materials are picked, that the gold is
        /// enough, and that no material is useless on a max-level base. Each failure shows an alert
        /// and stops. Otherwise it opens the confirm overlay, whose accept path clears back key
        /// actions and commits; cancel does nothing.
        /// </summary>
        public void OnEnhancementExec()
		{
			if (enhancementCalculator == null)
			{
				GlobalMenuManager.Instance.OpenAlertPopupWindow("確認", "強化するキャラクターを選択してください。", null);
                return;
			}

            if (enhancementCalculator.SacrificeCount() <= 0)
			{
                GlobalMenuManager.Instance.OpenAlertPopupWindow("確認", "素材となるキャラクターが選択されていません。", null);
                return;
			}

            if (enhancementCalculator.GetTotalNeedGold() > UserDataManager.Instance.CurrentUser.gold)
			{
                GlobalMenuManager.Instance.OpenAlertPopupWindow("確認", "所持金が足りません。", null);
                return;
			}

            // True means the base is at max level and at least one material would raise nothing.
            if (LevelMaxValidation())
            {
                GlobalMenuManager.Instance.OpenAlertPopupWindow("確認", "強化を行っても効果が無い素材が含まれているため\n強化出来ません", null);
                return;
            }

            var enhancementConfirmController = GlobalMenuManager.Instance.OpenOverlay<EnhancementConfirmController>(confirmWindowPrefab);
            enhancementConfirmController.Initialize(enhancementCalculator, () =>
            {
                // 画面戻り防止
                AndroidBackKeyManager.Instance.ClearBackKeyActions();

                OnEnhancementCommit();
            }, () => { });
		}

        /// <summary>
        /// Sends the enhancement request and, on success, updates local data and starts the
        /// direction.
        /// </summary>
        public void OnEnhancementCommit()
        {
            // Material ids follow calculator order.
            var sacrificeMonsterIds = new List<long>();
            foreach (var m in enhancementCalculator.GetSacrificeMonsters())
            {
                sacrificeMonsterIds.Add(m.WrappedUserMonster.UserMonster.id);
            }

            // The request carries the base id, current gold, total exp, cost, material ids and a
            // new MD5 hex of a random GUID on each call.
            var api = new EnhancementApiRequest(enhancementCalculator.Base.WrappedUserMonster.UserMonster.id,
                UserDataManager.Instance.CurrentUser.gold, enhancementCalculator.GetTotalExp(), enhancementCalculator.GetTotalNeedGold(), sacrificeMonsterIds,
                Guid.NewGuid().ToString("N").ToMD5HexDigest());

            // The success path mirrors the server result locally: it removes the materials and the
            // old base from the stored list, adds result.after, saves, then renews the user data.
            var handler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<EnhancementResult>>(
                s =>
                {
                    var result = s.GetApiResponse().Data.entry;

                    // Materials are captured now because RenderAnimation's completion calls
                    // Initialize, which discards the calculator.
                    var materialMonsterCells = enhancementCalculator.GetSacrificeMonsters();
                    var materialUserMonsters = materialMonsterCells.Map(c => c.WrappedUserMonster.UserMonster)
;                    var targetWrappedUserMonster = enhancementCalculator.Base.WrappedUserMonster;

                    var userMonsterDao = new UserMonsterDao();
                    var allUserMonsters = userMonsterDao.SelectAll();
                    allUserMonsters.RemoveAll(item =>
                    {
                        return (materialMonsterCells.Exists(sss =>
                                sss.WrappedUserMonster.UserMonster.id == item.id));
                    });
                    allUserMonsters.RemoveAll(item =>
                    {
                        return (enhancementCalculator.Base.WrappedUserMonster.UserMonster.id == item.id);
                    });
                    allUserMonsters.Add(result.after);
                    userMonsterDao.Save(allUserMonsters);

                    UserDataManager.Instance.Renew(result.user);

                    // baseMonster is still the enhanced cell at this point; it is cleared only
                    // after the direction finishes.
                    KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.EnhancementMonster, baseMonster.WrappedUserMonster.Monster.id);

                    RenderAnimation(result, materialUserMonsters);
                },
                s =>
                {
                    // コストが足りない場合は、textのメッセージのみ出す
                    var error = s.GetApiResponse().Error;
                    // The gold shortage code shows its own dialog and returns false; any other
                    // error returns true.
                    if (error == EnhancementApiRequest.ErrorCodeShortageGold)
                    {
                        GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", EnhancementApiRequest.ErrorWordShortageGold);
                        return false;
                    }

                    return true;
                });

            // The request is sent with retry enabled on its handler.
            handler.UseRetry = true;
            api.ApiRequestHandler = handler;
            api.Send();
        }

        /// <summary>
        /// Fades to black, switches to an empty layout and plays the direction prefab. When it
        /// finishes, the layout is restored, the prefab destroyed and the screen reset or
        /// reselected, and the screen fades back in.
        /// </summary>
        private void RenderAnimation(EnhancementResult result, List<UserMonster> materialUserMonsters)
        {
            GlobalMenuManager.Instance.FadeOut(0.5f, Color.black, () =>
            {
                // 演出画面に遷移。
                GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.None);
                var directorObj = Instantiate(directorPrefab);
                var director = directorObj.GetComponent<EnhancementDirectionController>();

                // Throws when no master parameter exists for the before monster. The same
                // parameter object builds both the before and the after wrapper.
                var masterParameter = monsterParameterDao.FindBy(result.before).GetOrException();
                var beforeWrappedUserMonster = new WrappedUserMonster(result.before, masterParameter);
                var afterWrappedUserMonster = new WrappedUserMonster(result.after, masterParameter);
                director.Initialize(beforeWrappedUserMonster, afterWrappedUserMonster, materialUserMonsters, result.isFever);
                director.Render(() =>
                {
                    // モンスター強化セレクトへ
                    GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.MonsterList);
                    Destroy(directorObj);

                    // レベルカンストしてればリセット
                    if (afterWrappedUserMonster.IsLevelMax() && afterWrappedUserMonster.IsAllSkillLevelMax() && afterWrappedUserMonster.IsPlusMax())
                    {
                        Initialize();
                    }
                    else
                    {
                        // 強化合成完了後, 強化合成したモンスターを選択した状態で画面を開く
                        // baseMonster の情報を更新 ( レベルや経験値等 ) 更新しないと、強化モンスター選択後の「経験値」が更新する前の情報で計算されてしまう。
                        var newBaseMonsterCell = baseMonster;
                        newBaseMonsterCell.SetMonster(afterWrappedUserMonster);
                        Initialize();
                        OnCellTap(newBaseMonsterCell);
                        // The id is stored for the list callback in Initialize, which reselects
                        // this monster when it runs.
                        MemoryStorageManager.Instance.Save<long>(EnhancedTemporaryUserMonsterIdName, baseMonster.WrappedUserMonster.UserMonster.id);
                    }

                    // The list is reset before the fade-in so it shows the updated monsters.
                    userMonsterListController.Reset();
                    GlobalMenuManager.Instance.FadeIn(0.5f);
                });
            });
        }

        /// <summary>
        /// Returns true when the base is at max level and some material would give no skill or plus
        /// gain. While below max level it always returns false, since every material still adds
        /// exp. A material counts as useful if a skill phase or a plus phase marks it.
        /// </summary>
        private bool LevelMaxValidation()
        {
            var baseUserMonster = enhancementCalculator.Base.WrappedUserMonster;
            if (!baseUserMonster.IsLevelMax()) return false;

            // BaseUserMonsterがレベルカンスト判定
            var beneficialSacrificedMonsters = new List<bool>();
            // One flag per material, in calculator order, all starting as not useful.
            for (int i = 0; i < enhancementCalculator.GetSacrificeMonsters().Count; i++)
            {
                // 素材を強化の役に立つかの判定を作成 初期は全てfalse
                beneficialSacrificedMonsters.Add(false);
            }

            // BaseUserMonsterのスキルがMAXLevelに達しているか判定

            if (!baseUserMonster.IsAllSkillLevelMax())
            {
                // Runs only while some base skill can still level. A material is useful here when
                // its skill-up type is anything but None.
                enhancementCalculator.GetSacrificeMonsters().ZipWithIndex().ForEach(t =>
                {
                    // スキルを持っていない、もしくはすでのそのスキルのレベルがMaxなら無効
                    var skillUpType = CalcSkillLevelUpType(baseUserMonster, t.Item1.WrappedUserMonster);
                    beneficialSacrificedMonsters[t.Item2] = skillUpType != SkillUpInfoController.SkillUpType.None;
                });
            }

            // BaseUserMonsterのプラス値がMAXでなければ、プラス値が上がる素材を有効とする
            if (!baseUserMonster.IsPlusMax())
            {
                // Runs only while some plus value is below its maximum, and checks only materials
                // the skill phase left unmarked.
                enhancementCalculator.GetSacrificeMonsters().ZipWithIndex()
                    .Filter(t =>
                    {
                        // ベースユーザーモンスターにスキルを譲渡できる場合、素材として見ないようにする
                        return !beneficialSacrificedMonsters[t.Item2];
                    })
                    .ForEach(t =>
                    {
                        var category = t.Item1.WrappedUserMonster.Monster.GetCategory();
                        // A plus-category material counts as exactly 1 toward its own stat; any
                        // other material contributes its own stored plus values.
                        var material_lifepoint = category == Monster.Category.HpPlus ? 1 : t.Item1.WrappedUserMonster.UserMonster.lifePointPlus;
                        var material_attackpower = category == Monster.Category.AttackPlus ? 1 : t.Item1.WrappedUserMonster.UserMonster.attackPowerPlus;
                        var material_speed = category == Monster.Category.SpeedPlus ? 1 : t.Item1.WrappedUserMonster.UserMonster.speedPlus;
                        var material_curepower = category == Monster.Category.CurePlus ? 1 : t.Item1.WrappedUserMonster.UserMonster.curePowerPlus;

                        // 元モンスターの生命力プラス値
                        var beforeLifePoint = Math.Min(99
                            , baseUserMonster.UserMonster.lifePointPlus + material_lifepoint) > baseUserMonster.UserMonster.lifePointPlus;
                        // 元のモンスターの攻撃力プラス値
                        var beforeAttack = Math.Min(99
                            , baseUserMonster.UserMonster.attackPowerPlus + material_attackpower) > baseUserMonster.UserMonster.attackPowerPlus;
                        // 元のモンスターの速度プラス値
                        var beforeSpeed = Math.Min(99
                            , baseUserMonster.UserMonster.speedPlus + material_speed) > baseUserMonster.UserMonster.speedPlus;
                        // 元のモンスターの回復プラス値
                        var beforeCure = Math.Min(99
                            , baseUserMonster.UserMonster.curePowerPlus + material_curepower) > baseUserMonster.UserMonster.curePowerPlus;

                        beneficialSacrificedMonsters[t.Item2] = beforeLifePoint || beforeAttack || beforeSpeed || beforeCure;
                    });
            }

            // Any unmarked material makes the check fail. An empty list passes TrueForAll and
            // returns false, although OnEnhancementExec already rejects zero materials earlier.
            if (beneficialSacrificedMonsters.TrueForAll(u => u)) return false;

            return true;
        }

		/// <summary>
		/// Leaves the enhancement screen for the home scene; reached by returning from SelectBase.
		/// </summary>
		private void GoToHome()
		{
            SceneManager.Instance.Load(SceneNames.Home);
		}

		/// <summary>
		/// PrepareEnhancement and SelectMaterial share one title; only SelectBase differs.
		/// </summary>
		private string GetModeSubText()
		{
            switch (enhancementMode)
            {
                case EnhancementMode.SelectBase:
                    return "強化元の選択";
                case EnhancementMode.PrepareEnhancement:
                    return "モン娘の強化";
                case EnhancementMode.SelectMaterial:
                    return "モン娘の強化";
                default:
                    throw new InvalidEnumArgumentException();
            }
		}

		/// <summary>
		/// The SelectMaterial text states the material limit in words, separately from
		/// MaxEnhanceMaterialCount.
		/// </summary>
		private string GetModeDescription()
		{
			switch (enhancementMode)
			{
				case EnhancementMode.SelectBase:
					return "強化させたいモン娘を選んでください。";
				case EnhancementMode.PrepareEnhancement:
					return "強化後は、素材となるモン娘がいなくなります。よろしければ「強化」ボタンを押してください。";
				case EnhancementMode.SelectMaterial:
					return "素材となるモン娘を選んでください。選択は最大１０人までです。";
				default:
					throw new InvalidEnumArgumentException();
			}
		}

        /// <summary>
        /// Only the latest getter is polled, because any earlier coroutine is stopped first.
        /// </summary>
        private void SetIconImage(Func<Option<Sprite>> iconImageGetter)
        {
            if (setIconImageRoutine != null) StopCoroutine(setIconImageRoutine);
            setIconImageRoutine = StartCoroutine(DoSetIconImage(iconImageGetter));
        }

        /// <summary>
        /// Calls the getter at the end of each frame until it returns a sprite, then applies it and
        /// ends.
        /// </summary>
        private IEnumerator DoSetIconImage(Func<Option<Sprite>> iconImageGetter)
        {
            while (true)
            {
                var iconImage = iconImageGetter.Invoke();
                if (iconImage.IsDefined())
                {
                    // this.iconImage names the field, because the local variable shadows it.
                    this.iconImage.overrideSprite = iconImage.Get();
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
