/*
 * Shows a preview of evolving one user monster and, once the player confirms, sends the evolution
 * request. Show takes the caller's cell and looks up the recipe by the source monster id. It then
 * builds the before and after cells, stat texts, the changed skill pair, material cells and gold
 * texts, and sets three flags (level, material, gold) that enable the execute button and pick one
 * error image. OnEvolutionExec checks those flags again, picks real material monsters, sends the
 * request, and on response rewrites the local monster list and loads the evolution director scene.
 * Hide moves the panel away and destroys spawned children, so each Show starts from an empty
 * panel.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using UnityEngine.UI;
using System.Collections.Generic;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Controllers.Common.MonsterCell;

namespace Selririx.Moefan.Controllers.MonsterList.Evolution
{
    /// <summary>
    /// Public fields are serialized by Unity; most GameObject fields serve as parents for cells
    /// spawned in Show and destroyed again in Hide.
    /// </summary>
    public class MonsterEvolutionConfirmController : SelririxMonoBehaviour
    {
        public GameObject beforeMonsterObject;
        public ToggleAnimationTextController beforeLifePointText;
        public ToggleAnimationTextController beforeAttackPowerText;
        public ToggleAnimationTextController beforeCurePowerText;
        public ToggleAnimationTextController beforeSpeedText;

        /// <summary>
        /// The after side shows the target monster at its minimum level, with plus values carried
        /// over from the before side.
        /// </summary>
        public GameObject afterMonsterObject;
        public ToggleAnimationTextController afterLifePointText;
        public ToggleAnimationTextController afterAttackPowerText;
        public ToggleAnimationTextController afterCurePowerText;
        public ToggleAnimationTextController afterSpeedText;

        /// <summary>
        /// The skill area is active only when SetMonsterStatus finds a skill that changes; the
        /// before and after objects each hold one spawned icon.
        /// </summary>
        public GameObject skillAreaObject;
        public GameObject skillBeforeObject;
        public GameObject skillAfterObject;

        /// <summary>
        /// Holds one cell per recipe material plus empty cells that pad the row up to five slots.
        /// </summary>
        public GameObject materialMonsterAreaObject;

        public Text needGoldText;
        public Text currentGoldText;

        /// <summary>
        /// Only needGoldText switches between these, based on whether current gold covers the
        /// recipe gold.
        /// </summary>
        public Color normalColor;
        public Color errorColor;

        /// <summary>
        /// Interactable only when the level, material and gold checks all pass.
        /// </summary>
        public Button evolutionExecuteButton;

        /// <summary>
        /// At most one of these is active after Show, chosen in the order level, material, then
        /// gold.
        /// </summary>
        public Image errorGoldImage;
        public Image errorLevelImage;
        public Image errorMaterialImage;

        /// <summary>
        /// Skill detail panel toggled by tapping either skill icon; hidden again by
        /// InitializeInformation on each Show.
        /// </summary>
        public GameObject skillDetailObject;
        public Text skillDetalNameText;
        public Text skillDetalRecastText;
        public Text skillDetalDescriptionText;

        public SkillLevelInfoListController skillLevelInfoListController;

        public GameObject userMonsterCellPrefab;
        public GameObject skillIconPrefab;
        public GameObject materialMonsterCellPrefab;
        public GameObject emptyCellPrefab;

        private MonsterRecipeDao monsterRecipeDao;
        private UserMonsterDao userMonsterDao;
        private MonsterParameterDao monsterParameterDao;

        /// <summary>
        /// InitializeInformation resets these to true, Show lowers them, and OnEvolutionExec reads
        /// them to refuse execution.
        /// </summary>
        private bool existsMaterial;
        private bool existsGold;
        private bool isLevelMax;
        /// <summary>
        /// Stays null until the first Show; OnEvolutionExec checks for null before using it.
        /// </summary>
        private UserMonster fromUserMonster;

        /// <summary>
        /// Caller passed into Show; OnChange forwards to it.
        /// </summary>
        private MonsterEvolutionController monsterEvolutionController;

        /// <summary>
        /// The DAOs are created once per component, and Hide moves the panel out of view before any
        /// Show.
        /// </summary>
        private void Awake()
        {
            monsterRecipeDao = new MonsterRecipeDao();
            userMonsterDao = new UserMonsterDao();
            monsterParameterDao = new MonsterParameterDao();
            Hide();
        }

        /// <summary>
        /// The required level is the maximum level, so a monster below max never passes.
        /// </summary>
        private bool HasEnoughNecessaryLevel(UserMonsterCellController userMonsterCellController)
        {
            return userMonsterCellController.WrappedUserMonster.IsLevelMax();
        }

        /// <summary>
        /// Builds the whole preview in order: reset state, before/after cells, stats and skills,
        /// materials, gold, then button and error image.
        /// </summary>
        public void Show(MonsterEvolutionController monsterEvolutionController, UserMonsterCellController monsterCellController)
        {
            this.monsterEvolutionController = monsterEvolutionController;
            fromUserMonster = monsterCellController.WrappedUserMonster.UserMonster;
            // Must run first, because later steps only narrow the flags (isLevelMax with &=,
            // existsMaterial only set to false).
            InitializeInformation();
            // The recipe is found by the source monster's id; a missing recipe is handled by
            // GetOrException, not here.
            var monsterRecipe = monsterRecipeDao.FindByFromMonsterId(fromUserMonster.monster.id).GetOrException();
            var toMonster = monsterRecipe.toMonster;
            // The before cell wraps the player's own monster and allows its detail view.
            var userMonsterCellObject = InstantiateAsGameObject<UserMonsterCellController>(userMonsterCellPrefab, beforeMonsterObject);
            userMonsterCellObject.AutoImageLoad = true;
            userMonsterCellObject.DetailEnable = true;
            userMonsterCellObject.SetMonster(monsterCellController.WrappedUserMonster);
            // The after cell is built from the target monster's master data at its minimum level,
            // with detail turned off.
            var afterUserMonsterCellObject = InstantiateAsGameObject<UserMonsterCellController>(userMonsterCellPrefab, afterMonsterObject);
            afterUserMonsterCellObject.AutoImageLoad = true;
            afterUserMonsterCellObject.DetailEnable = false;
            afterUserMonsterCellObject.SetMonster(toMonster, monsterParameterDao, UserMonsterCellController.LevelSetting.Min);
            SetMonsterStatus(monsterCellController.WrappedUserMonster, toMonster);
            isLevelMax &= HasEnoughNecessaryLevel(monsterCellController);

            // Passed to every material count so the DAO can treat the current leader apart from
            // other owned monsters.
            var leaderUserMonsterId = UserDataManager.Instance.CurrentUser.leaderUserMonsterId;

            // 素材としているユーザーキャラクターの数を取得
            var materialMonsterCountMap = new Dictionary<long, long>();
            // One eligible count per distinct material id; a repeated id is skipped, so the count
            // is fetched only once.
            foreach (MaterialMonster materialMonster in monsterRecipe.MaterialMonsterList)
            {
                if (materialMonsterCountMap.ContainsKey(materialMonster.id))
                {
                    continue;
                }
                long count = userMonsterDao.CountNotProtectOrLeaderByMonsterId(materialMonster.id, leaderUserMonsterId);
                materialMonsterCountMap.Add(materialMonster.id, count);
            }

            // 素材生成
            for (int i = 0; i < monsterRecipe.MaterialMonsterList.Count; i++)
            {
                MaterialMonster materialMonster = monsterRecipe.MaterialMonsterList[i];
                // The number shown on the cell is the full eligible count, not the budget left
                // after earlier slots.
                long haveMaterialUserMonsterCount = userMonsterDao.CountNotProtectOrLeaderByMonsterId(materialMonster.id, leaderUserMonsterId);
                MaterialMonsterCellController materialMonsterCellController = InstantiateAsGameObject<MaterialMonsterCellController>(materialMonsterCellPrefab, materialMonsterAreaObject);
                materialMonsterCellController.SetMonster(materialMonster, haveMaterialUserMonsterCount);

                // The map works as a budget used up slot by slot. If the recipe lists monster 7
                // twice and one copy is owned, the first slot sees 1, stays enabled and leaves 0;
                // the second slot sees 0, is disabled and clears existsMaterial.
                var materialMonsterCount = materialMonsterCountMap[materialMonster.id];
                if (materialMonsterCount == 0)
                {
                    materialMonsterCellController.SetEnable(false);
                    existsMaterial = false;
                }
                else
                {
                    materialMonsterCellController.SetEnable(true);
                    existsMaterial &= true;
                    materialMonsterCountMap[materialMonster.id] = materialMonsterCount - 1;
                }
            }

            // 素材枠のダミー
            for (int i = 0; i < 5 - monsterRecipe.MaterialMonsterList.Count; i++)
            {
                // Pads the row to five slots: with three materials, two empty cells are added;
                // with five or more, none.
                InstantiateAsGameObject<Transform>(emptyCellPrefab, materialMonsterAreaObject);
            }

            // 必要ゴールド数の表示
            long needGold = monsterRecipe.gold;
            // An equal amount counts as enough gold.
            long currentGold = UserDataManager.Instance.CurrentUser.gold;
            needGoldText.text = NumberUtil.ToStringWithComma(needGold);
            currentGoldText.text = NumberUtil.ToStringWithComma(currentGold);
            if (currentGold >= needGold)
            {
                existsGold = true;
                needGoldText.color = normalColor;
            }
            else
            {
                existsGold = false;
                needGoldText.color = errorColor;
            }

            // The after cell becomes selectable under the same condition that enables the button.
            if (isLevelMax && existsMaterial && existsGold)
            {
                afterUserMonsterCellObject.SelectEnable = true;
                evolutionExecuteButton.interactable = true;
            }
            else
            {
                afterUserMonsterCellObject.SelectEnable = false;
                evolutionExecuteButton.interactable = false;
            }

            // All three images are hidden first, so only the first failed check in priority order
            // shows one, even if several fail.
            errorLevelImage.gameObject.SetActive(false);
            errorMaterialImage.gameObject.SetActive(false);
            errorGoldImage.gameObject.SetActive(false);
            if (!isLevelMax)
            {
                errorLevelImage.gameObject.SetActive(true);
            }
            else if (!existsMaterial)
            {
                errorMaterialImage.gameObject.SetActive(true);
            }
            else if (!existsGold)
            {
                errorGoldImage.gameObject.SetActive(true);
            }

            MoveShowPosition();
        }

        /// <summary>
        /// The panel is shown and hidden by moving it rather than deactivating it, so the
        /// GameObject stays active.
        /// </summary>
        private void MoveShowPosition()
        {
            gameObject.transform.localPosition = new Vector3(0, -100, 0);
        }

        /// <summary>
        /// Moves the panel far off-screen and clears every spawned container so the next Show does
        /// not stack cells on the old ones.
        /// </summary>
        public void Hide()
        {
            gameObject.transform.localPosition = new Vector3(-4000, 0, 0);

            DestoryChild(beforeMonsterObject.transform);
            DestoryChild(afterMonsterObject.transform);
            DestoryChild(skillBeforeObject.transform);
            DestoryChild(skillAfterObject.transform);
            DestoryChild(materialMonsterAreaObject.transform);
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame in Unity, so iterating the transform while
        /// destroying its children does not skip any.
        /// </summary>
        private void DestoryChild(Transform trans)
        {
            foreach (Transform child in trans)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Hands control back to the owning evolution controller.
        /// </summary>
        public void OnChange()
        {
            monsterEvolutionController.OnExecReturn();
        }

        /// <summary>
        /// Flags start true so Show can lower each one on its own; the need-gold text is reset to
        /// zero in the normal color.
        /// </summary>
        private void InitializeInformation()
        {
            existsMaterial = true;
            existsGold = true;
            isLevelMax = true;

            needGoldText.text = NumberUtil.ToStringWithComma(0);
            needGoldText.color = normalColor;

            skillDetailObject.SetActive(false);

            // Fades the screen back in if it was left faded out.
            if (GlobalMenuManager.Instance.IsFadeOut())
            {
                GlobalMenuManager.Instance.FadeIn(0.5f, null);
            }
        }

        /// <summary>
        /// Checks run in the order selection, material, gold, level, which differs from the error
        /// image order in Show, so the alert may name another shortfall than the image.
        /// </summary>
        public void OnEvolutionExec()
        {
            if (fromUserMonster == null)
            {
                GlobalMenuManager.Instance.OpenAlertPopupWindow("エラー", "進化させるキャラクターが選択されていません。");
                return;
            }

            if (!existsMaterial)
            {
                GlobalMenuManager.Instance.OpenAlertPopupWindow("エラー", "素材が足りません。");
                return;
            }

            if (!existsGold)
            {
                GlobalMenuManager.Instance.OpenAlertPopupWindow("エラー", "ゴールドが足りません。");
                return;
            }

            if (!isLevelMax)
            {
                GlobalMenuManager.Instance.OpenAlertPopupWindow("エラー", "進化させるキャラクターのレベルが足りません。");
                return;
            }

            // Opens a confirm popup with an Evolution action and a Cancel action; the request is
            // built only when the player confirms.
            PopupWindowView popup = GlobalMenuManager.Instance.OpenPopupWindow();
            popup.Initialize("進化確認", "進化を実行します。\nよろしいですか？", PopupWindowStyle.Normal);
            popup.AddAction(new PopupWindowAction(PopupWindowActionType.Evolution, (PopupWindowView view, GameObject content) =>
            {
                view.Dismiss();
                // The recipe is looked up again for the monster stored by the last Show.
                MonsterRecipe recipe = monsterRecipeDao.FindByFromMonsterId(fromUserMonster.monster.id).GetOrException();
                var leaderUserMonsterId = UserDataManager.Instance.CurrentUser.leaderUserMonsterId;

                // 素材としているユーザーキャラクターのリスト取得
                var haveUserMonstersMap = new Dictionary<long, List<UserMonster>>();
                // One list of eligible owned monsters per distinct material id; a repeated id
                // shares one list, so removals below carry across slots.
                foreach (MaterialMonster materialMonster in recipe.MaterialMonsterList)
                {
                    if (haveUserMonstersMap.ContainsKey(materialMonster.id))
                    {
                        continue;
                    }
                    var list = userMonsterDao.SelectNotProtectOrLeaderByMonsterId(materialMonster.id, leaderUserMonsterId);
                    {
                        haveUserMonstersMap.Add(materialMonster.id, list);
                    }
                }

                // 素材としているユーザーキャラクターのIDを取得
                var materialUserMonsterIds = new List<long>();
                // Each recipe slot takes the first remaining monster from its list and removes it,
                // so a material listed twice gets two different user monsters.
                foreach (MaterialMonster materialMonster in recipe.MaterialMonsterList)
                {
                    List<UserMonster> list = haveUserMonstersMap[materialMonster.id];
                    // When a list runs dry, a dialog is shown and nothing is sent; the confirm
                    // popup is already dismissed at that point.
                    if (list.Count == 0)
                    {
                        GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "素材が足りません。");
                        return;
                    }
                    materialUserMonsterIds.Add(list[0].id);
                    list.RemoveAt(0);
                }

                // Sends current gold, source monster id, target monster id, recipe gold, chosen
                // material ids, and a new random GUID in 32-digit "N" form passed through
                // ToMD5HexDigest.
                EvolutionApiRequest request = new EvolutionApiRequest(UserDataManager.Instance.CurrentUser.gold, fromUserMonster.id, recipe.toMonster.id, recipe.gold, materialUserMonsterIds, System.Guid.NewGuid().ToString("N").ToMD5HexDigest());
                // The handler shows a loading indicator, and UseRetry is turned on for this
                // request.
                request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<EvolutionResult>>((ApiRequest) =>
                {
                    var restApiResponse = ApiRequest.GetApiResponse();
                    EvolutionResult evolutionResult = ApiRequest.GetApiResponse().Data.entry;

                    var userMonsterDao = new UserMonsterDao();

                    // The local monster list is rebuilt from the response: consumed materials and
                    // the source monster are removed, the evolved monster is added, and the full
                    // list is saved.
                    var userMonsters = userMonsterDao.SelectAll();
                    userMonsters.RemoveAll(item => materialUserMonsterIds.Exists(id => id == item.id));
                    userMonsters.RemoveAll(item => fromUserMonster.id == item.id);
                    userMonsters.Add(evolutionResult.after);
                    userMonsterDao.Save(userMonsters);

                    // The user record from the response replaces the current one, so the gold
                    // shown elsewhere follows the server.
                    UserDataManager.Instance.Renew(evolutionResult.user);
                    KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.EvolutionMonster, recipe.toMonster.id);

                    // The result is stored under this key in memory storage before the director
                    // scene is loaded below.
                    MemoryStorageManager.Instance.Save("EvolutionDirector.EvolutionResult", evolutionResult);
                    GlobalMenuManager.Instance.FadeOut(2f, Color.black);
                    SceneManager.Instance.Load(SceneNames.EvolutionDirector);
                }) { UseRetry = true };
                request.Send();
                // Runs right after Send, clearing back-key actions so the one pushed below no
                // longer dismisses the popup.
                AndroidBackKeyManager.Instance.ClearBackKeyActions();
            }));
            // Removes the first back-key action before dismissing the popup.
            popup.AddAction(new PopupWindowAction(PopupWindowActionType.Cancel, (PopupWindowView view, GameObject content) =>
            {
                AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                view.Dismiss();
            }));
            popup.Show(true);

            // Pushed after the popup opens so the back key dismisses it.
            AndroidBackKeyManager.Instance.PushBackKeyAction(() =>
                {
                    popup.Dismiss();
                }
            );

        }

        /// <summary>
        /// For each stat, a positive plus field on the user monster adds its plus power to both
        /// sides. With LifePointPlusPower 30 and target minLifePoint 500, the after text shows 530
        /// with +30; without plus, it shows just the target minimum.
        /// </summary>
        private void SetMonsterStatus(WrappedUserMonster before, Monster after)
        {
            if (before.UserMonster.lifePointPlus > 0)
            {
                beforeLifePointText.Initialize(ToValueText(before.LifePoint), ToPlusValueText(before.LifePointPlusPower));
                afterLifePointText.Initialize(ToValueText(after.minLifePoint + before.LifePointPlusPower), ToPlusValueText(before.LifePointPlusPower));
            }
            else
            {
                beforeLifePointText.Initialize(ToValueText(before.LifePoint));
                afterLifePointText.Initialize(ToValueText(after.minLifePoint));
            }
            if (before.UserMonster.attackPowerPlus > 0)
            {
                beforeAttackPowerText.Initialize(ToValueText(before.AttackPower), ToPlusValueText(before.AttackPowerPlusPower));
                afterAttackPowerText.Initialize(ToValueText(after.minAttackPower + before.AttackPowerPlusPower), ToPlusValueText(before.AttackPowerPlusPower));
            }
            else
            {
                beforeAttackPowerText.Initialize(ToValueText(before.AttackPower));
                afterAttackPowerText.Initialize(ToValueText(after.minAttackPower));
            }
            if (before.UserMonster.curePowerPlus > 0)
            {
                beforeCurePowerText.Initialize(ToValueText(before.CurePower), ToPlusValueText(before.CurePowerPlusPower));
                afterCurePowerText.Initialize(ToValueText(after.minCurePower + before.CurePowerPlusPower), ToPlusValueText(before.CurePowerPlusPower));
            }
            else
            {
                beforeCurePowerText.Initialize(ToValueText(before.CurePower));
                afterCurePowerText.Initialize(ToValueText(after.minCurePower));
            }
            if (before.UserMonster.speedPlus > 0)
            {
                beforeSpeedText.Initialize(ToValueText(before.Speed), ToPlusValueText(before.SpeedPlusPower));
                afterSpeedText.Initialize(ToValueText(after.minSpeed + before.SpeedPlusPower), ToPlusValueText(before.SpeedPlusPower));
            }
            else
            {
                beforeSpeedText.Initialize(ToValueText(before.Speed));
                afterSpeedText.Initialize(ToValueText(after.minSpeed));
            }

            // Render runs only after all eight texts are initialized.
            beforeLifePointText.Render();
            beforeAttackPowerText.Render();
            beforeCurePowerText.Render();
            beforeSpeedText.Render();

            afterLifePointText.Render();
            afterAttackPowerText.Render();
            afterCurePowerText.Render();
            afterSpeedText.Render();

            // Target skills in slot order with nulls skipped, so a missing skill1 moves skill2 to
            // index 0.
            List<Skill> afterSkills = new List<Skill>();
            if (after.skill1 != null)
            {
                afterSkills.Add(after.skill1);
            }
            if (after.skill2 != null)
            {
                afterSkills.Add(after.skill2);
            }
            if (after.skill3 != null)
            {
                afterSkills.Add(after.skill3);
            }

            UserSkill changeBeforeUserSkill = null;
            UserSkill changeAfterUserSkill = null;
            // Pairs each current skill with the target skill at the same index; i + 1 is passed as
            // the slot number. If several slots differ, only the last pair is kept.
            before.Skills.ZipWithIndex().ForEach(l =>
            {
                UserSkill beforeUserSkill = l.Item1;
                int i = l.Item2;
                // Indexing assumes the target has at least as many non-null skills as the current
                // monster.
                Skill afterSkill = afterSkills[i];
                UserSkill afterUserSkill = UserSkill.CreateBySkill(afterSkill, i + 1);

                if (beforeUserSkill.skill.id != afterUserSkill.skill.id)
                {
                    changeBeforeUserSkill = beforeUserSkill;
                    changeAfterUserSkill = afterUserSkill;
                }
            });
            // A changed leader skill replaces any slot pair found above, so only one change is
            // ever shown.
            if (before.LeaderSkill.IsDefined() && after.leaderSkill != null && before.LeaderSkill.Get().skill.id != after.leaderSkill.id)
            {
                changeBeforeUserSkill = before.LeaderSkill.Get();
                changeAfterUserSkill = UserSkill.CreateByLeaderSkill(after.leaderSkill);
            }
            if (changeBeforeUserSkill != null && changeAfterUserSkill != null)
            {
                skillAreaObject.SetActive(true);
                // The shown target skill takes the current skill's level.
                changeAfterUserSkill.level = changeBeforeUserSkill.level;
                SetSKillGroup(changeBeforeUserSkill, changeAfterUserSkill);
            }
            else
            {
                skillAreaObject.SetActive(false);
            }
        }

        /// <summary>
        /// Spawns one icon for the current skill and one for the target skill, each showing its
        /// level and unlocked.
        /// </summary>
        private void SetSKillGroup(UserSkill before, UserSkill after)
        {
            SkillIconCellController beforeSkillIconCellController = InstantiateAsGameObject<SkillIconCellController>(skillIconPrefab, skillBeforeObject);
            SkillIconCellController afterSkillIconCellController = InstantiateAsGameObject<SkillIconCellController>(skillIconPrefab, skillAfterObject);
            beforeSkillIconCellController.SetSkill(before);
            afterSkillIconCellController.SetSkill(after);
            beforeSkillIconCellController.ShowLevelText = true;
            afterSkillIconCellController.ShowLevelText = true;
            beforeSkillIconCellController.SetLocked(false);
            afterSkillIconCellController.SetLocked(false);

            // Both icons share one detail panel: while it is open, tapping either icon closes it
            // rather than switching skills.
            beforeSkillIconCellController.onTap += (obj) =>
            {
                if (skillDetailObject.activeSelf)
                {
                    skillDetailObject.SetActive(false);
                }
                else
                {
                    ShowSkillDetail(before);
                }
            };

            afterSkillIconCellController.onTap += (obj) =>
            {
                if (skillDetailObject.activeSelf)
                {
                    skillDetailObject.SetActive(false);
                }
                else
                {
                    ShowSkillDetail(after);
                }
            };
        }

        /// <summary>
        /// Fills the detail panel and lists every skill level above 1, passing true for a level
        /// when the skill's level is below it.
        /// </summary>
        private void ShowSkillDetail(UserSkill skill)
        {
            skillDetailObject.SetActive(true);
            skillDetalNameText.text = "{0}".Formats(skill.name);
            skillDetalRecastText.text = "{0}".Formats(skill.recast);
            skillDetalDescriptionText.text = "{0}".Formats(skill.description);
            skillLevelInfoListController.Reset();
            foreach (SkillLevel skillLevel in skill.skill.levels)
            {
                if (skillLevel.level > 1)
                {
                    skillLevelInfoListController.SetSkillLevelInfo(skillLevel.level, skillLevel.description.ToString(), (skill.level < skillLevel.level));
                }
            }
        }

        /// <summary>
        /// Plain number text; ToPlusValueText adds a leading plus sign for the carried-over bonus.
        /// </summary>
        private string ToValueText(long value)
        {
            return string.Format("{0}", value);
        }

        private string ToPlusValueText(long value)
        {
            return string.Format("+{0}", value);
        }

        /// <summary>
        /// SetParent with worldPositionStays false keeps the prefab's local layout under the
        /// target; GetComponent returns null if the prefab lacks T.
        /// </summary>
        private T InstantiateAsGameObject<T>(GameObject prefab, GameObject target)
        {
            GameObject obj = Instantiate(prefab);
            obj.transform.SetParent(target.transform, false);

            return obj.GetComponent<T>();
        }
    }
}
