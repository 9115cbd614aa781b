/*
 * Runs the evolution screen. It builds a user monster list filtered for evolution and lets only
 * cells that pass the level, gold and material checks in CanEvolve be selected. Tapping a cell in
 * the list view opens the confirm view. viewMode is the state that the tap handler, both return
 * paths and the header text all read. ChangeUI moves the list UI off screen, and ResetViewMode
 * puts it back at the position recorded in Start. The first callback given to the list starts the
 * evolution sub-tutorial or shows a cached Tapjoy placement. The second callback sets the
 * empty-state object and each cell's flags.
 */
using DG.Tweening;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Tutorial.SubTutorial.Evolution;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList.Evolution
{
    public class MonsterEvolutionController : SelririxMonoBehaviour
    {
        public GameObject userMonsterListPrefab;
        public GameObject monsterListObject;
        public Button returnButton;
        public string monsterListTitle = "進化";
        public string monsterListDescription = "進化させるキャラクターを選択してください。";
        public string monsterConfirmTitle = "進化";
        public string monsterConfirmDescription = "進化させるキャラクターを選択してください。";

        public GameObject listModeUI;
        public Text titleText;
        public Text descriptionText;
        public GameObject noneObject;

        public MonsterEvolutionConfirmController monsterEvolutionConfirmController;
        public SubTutorialEvolutionController subTutorialEvolutionController;

        /// <summary>
        /// Starts as List, the first enum value, and ResetViewMode sets it to List again at the end
        /// of Start.
        /// </summary>
        private ViewMode viewMode;
        private UserMonsterListController userMonsterListController;
        private SubTutorialStatusDao subTutorialStatusDao;
        private MonsterRecipeDao monsterRecipeDao;
        private UserMonsterDao userMonsterDao;
        /// <summary>
        /// Recorded in Start so ResetViewMode can undo the off-screen move made by ChangeUI.
        /// </summary>
        private Vector3 defaultListModeUIPos;

        private void Start()
        {
            // These DAOs must exist before the list is initialized, because the cell callback
            // calls CanEvolve, which reads both of them.
            monsterRecipeDao = new MonsterRecipeDao();
            userMonsterDao = new UserMonsterDao();

            GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.MonsterList);

            subTutorialStatusDao = new SubTutorialStatusDao();

            GameObject obj = Instantiate(userMonsterListPrefab);
            // Passing false keeps the prefab's local layout under the container instead of its
            // world position.
            obj.transform.SetParent(monsterListObject.transform, false);
            userMonsterListController = obj.GetComponent<UserMonsterListController>();
            userMonsterListController.Initialize(UserMonsterListController.FilterMode.Evolution, () =>
            {
                // Until the evolution sub-tutorial is marked finished it replaces the Tapjoy
                // placement, so the user sees one or the other, never both.
                if (!subTutorialStatusDao.LoadOrNew().finishedEvolution)
                {
                    subTutorialEvolutionController.StartSubTutorial();
                }
                else
                {
                    TapjoyPlacementManager.Instance.ShowPlacementByCache(TapjoyPlacementManager.PlacementNames.EvolutionTop, null);
                }
            }, () =>
            {
                // An empty evolution list shows noneObject instead of a blank area.
                if (userMonsterListController.Cells.Count == 0)
                {
                    noneObject.SetActive(true);
                }
                else
                {
                    noneObject.SetActive(false);
                }

                userMonsterListController.Cells.ForEach(l =>
                {
                    l.MarkableProtect = true;
                    l.MarkableFavorite = true;
                    // Cells stay visible but can be selected only when CanEvolve passes, so the
                    // user cannot open the confirm view for a monster that lacks level, gold or
                    // materials.
                    l.SelectEnable = CanEvolve(l.WrappedUserMonster);
                });
            }, OnCellTap);
            // Must be read before ResetViewMode, which writes this value back to the list UI.
            defaultListModeUIPos = listModeUI.transform.localPosition;
            ResetViewMode();

            // The back key calls DoOnExecReturn directly, so unlike OnExecReturn it does not
            // delete a back key entry first.
            AndroidBackKeyManager.Instance.PushBackKeyAction(new Action(() => { DoOnExecReturn(); }));
        }

        /// <summary>
        /// Returns false when the monster is below max level, when the user's gold is below the
        /// recipe's gold, or when any material slot of the recipe cannot be covered. Otherwise it
        /// returns true.
        /// </summary>
        private bool CanEvolve(WrappedUserMonster wrappedUserMonster)
        {
            // レベルが足りなくて進化できない
            if (!wrappedUserMonster.IsLevelMax()) { return false; }

            UserMonster userMonster = wrappedUserMonster.UserMonster;
            MonsterRecipe recipe = monsterRecipeDao.FindByFromMonsterId(userMonster.monster.id).GetOrException(null);
            long needGold = recipe.gold;

            long gold = UserDataManager.Instance.CurrentUser.gold;
            if (gold < needGold) { return false; }

            Monster evolMonster = recipe.toMonster;
            long leaderUserMonsterId = UserDataManager.Instance.CurrentUser.leaderUserMonsterId;

            // Maps each distinct material monster id to the count from
            // CountNotProtectOrLeaderByMonsterId, so the DAO is queried once per id even when a
            // recipe lists the same id several times.
            Dictionary<long, long> cache = new Dictionary<long, long>();
            foreach (MaterialMonster materialMonster in recipe.MaterialMonsterList)
            {
                if (cache.ContainsKey(materialMonster.id)) { continue; }
                long hogeCount = userMonsterDao.CountNotProtectOrLeaderByMonsterId(materialMonster.id, leaderUserMonsterId);
                cache.Add(materialMonster.id, hogeCount);
            }

            // Each recipe slot uses up one of the counted monsters. Example: the recipe lists
            // material A twice and the count for A is 1. The first slot sees 1 - 0 = 1, which
            // passes, and used[A] becomes 1. The second slot sees 1 - 1 = 0, which fails.
            bool hasNotHaveMonster = false;
            Dictionary<long, long> usedCountCache = new Dictionary<long, long>();
            foreach (MaterialMonster materialMonster in recipe.MaterialMonsterList)
            {
                long monsterId = materialMonster.id;
                long monsterHasCount = cache[monsterId];
                if (usedCountCache.ContainsKey(monsterId))
                {
                    monsterHasCount -= usedCountCache[monsterId];
                }

                // Once a slot fails, the flag stays true. Later slots still update usedCountCache,
                // but they cannot clear the failure.
                if (!hasNotHaveMonster)
                {
                    hasNotHaveMonster = monsterHasCount <= 0;
                }

                if (usedCountCache.ContainsKey(monsterId))
                {
                    usedCountCache[monsterId] = usedCountCache[monsterId] + 1;
                }
                else
                {
                    usedCountCache.Add(monsterId, 1);
                }
            }

            if (hasNotHaveMonster)
            {
                // 所持数不足で進化できない
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the list view reacts to taps. ChangeUI runs before Show, so viewMode is already
        /// Confirm while the confirm controller is shown.
        /// </summary>
        public void OnCellTap(UserMonsterCellController cellController)
        {
            switch (viewMode)
            {
                case ViewMode.List:
                    ChangeUI(ViewMode.Confirm);
                    monsterEvolutionConfirmController.Show(this, cellController);
                    break;
                case ViewMode.Confirm:
                    break;
            }
        }

        /// <summary>
        /// 戻るボタンタップ時の処理.
        /// </summary>
        public void OnExecReturn()
        {
            // Deletes the top back key entry before the shared logic runs. In the confirm case
            // that logic pushes a new entry, so the stack stays one entry deep.
            AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
            DoOnExecReturn();
        }

        private void DoOnExecReturn()
        {
            switch (viewMode)
            {
                case ViewMode.List:
                    SceneManager.Instance.Load(SceneNames.Home);
                    break;
                // Returns to the list and pushes a fresh entry, so the list view still has a back
                // key action that leads to Home.
                case ViewMode.Confirm:
                    ResetViewMode();
                    AndroidBackKeyManager.Instance.PushBackKeyAction(new Action(() => { DoOnExecReturn(); }));
                    break;
            }
        }

        private void ChangeUI(ViewMode mode)
        {
            viewMode = mode;
            // Moves the list UI far to the left instead of deactivating it, and ResetViewMode
            // restores defaultListModeUIPos.
            listModeUI.transform.localPosition = new Vector3(-4000, 0, 0);
            returnButton.gameObject.SetActive(false);
            SetTextByMode();
        }

        private void ResetViewMode()
        {
            // Hide is called only when leaving the confirm view. The first call from Start runs in
            // List mode and skips it.
            if (viewMode == ViewMode.Confirm)
            {
                monsterEvolutionConfirmController.Hide();
            }

            viewMode = ViewMode.List;
            returnButton.gameObject.SetActive(true);
            listModeUI.transform.localPosition = defaultListModeUIPos;
            SetTextByMode();
        }

        private void SetTextByMode()
        {
            if (viewMode == ViewMode.Confirm)
            {
                titleText.text = monsterConfirmTitle;
                descriptionText.text = monsterConfirmDescription;
            }
            else
            {
                titleText.text = monsterListTitle;
                descriptionText.text = monsterListDescription;
            }
        }

        private enum ViewMode
        {
            List,
            Confirm,
        }
    }
}
