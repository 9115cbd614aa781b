/*
 * Loads the user's monsters for a filter mode, pairs each with its parameter record, sorts them
 * with the selected sort option and builds one grid cell per monster in a coroutine that spreads
 * the work over several frames. Callbacks run when the first cell exists and when all cells are
 * done. A later sort change reorders the existing cells instead of recreating them, and only once
 * every cell is loaded. In Normal mode, empty slots and stock-extension buttons follow the monster
 * cells, and a successful extension reloads the whole list. The public Initialize must run before
 * Reset, because Reset reuses the stored mode, callbacks and data objects.
 */
using Selririx.Moefan.Controllers.MonsterList;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common
{

    public class UserMonsterListController : SelririxMonoBehaviour
    {

        /// <summary>
        /// Chooses which user monsters LoadUserMonster returns. Normal also decides whether empty
        /// slots and extension buttons are added.
        /// </summary>
        public enum FilterMode
        {
            Normal,
            Enhancement,
            Evolution,
            Date,
            Quest,
        }

        private FilterMode filterMode;

        /// <summary>
        /// Number of new cells built between end-of-frame waits. With 40 monsters, waits happen
        /// after cells 15 and 30. Sorting only moves existing cells, so it uses the larger batch of
        /// 30.
        /// </summary>
        private int loadPerFrame = 15;
        private int sortLoadPerFrame = 30;

        public GameObject monsterCellGridObject;
        public GameObject gridCellPrefab;
        public GameObject emptyCellPrefab;
        public GameObject stockAddCellPrefab;

        public MonsterListSortOptionGroupController monsterListSortOptionGroupController;
        public MonsterListCountController monsterListCountController;

        /// <summary>
        /// Replaced by a new list on every AddEmptyCells call. The GameObjects themselves are grid
        /// children and are destroyed along with the grid.
        /// </summary>
        private List<GameObject> emptyCellInstances;
        // 枠拡張ボタン
        private List<GameObject> stockAddCellInstances;

        private MonsterListSortOptionController.Kind CurrentSortKind;

        /// <summary>
        /// Its order is the display order. Creating and sorting cells both walk this list.
        /// </summary>
        public List<WrappedUserMonster> UserMonsters { get; private set; }


        /// <summary>
        /// Kept in the same order as UserMonsters after a build or sort. CurrentCell is restored
        /// after a rebuild by matching the user monster id.
        /// </summary>
        public List<UserMonsterCellController> Cells { get; private set; }
        public UserMonsterCellController CurrentCell { get; private set; }
        /// <summary>
        /// False while cells are being created. SortCellsToCurrentLayout ignores requests until it
        /// becomes true.
        /// </summary>
        public bool AllCellsLoaded { get; private set; }


        private UserMonsterDao userMonsterDao;
        private MonsterParameterDao monsterParameterDao;
        private MonsterRecipeDao monsterRecipeDao;
        private ConfigurationDao configurationDao;
        private UserMaxMonsterStockExtendService userMaxMonsterStockExtendService;

        private Action onFirstCellLoaded;
        private Action onAllCellLoaded;
        private Action<UserMonsterCellController> onCellTap;

        private System.Object lockObject = new System.Object ();

        /// <summary>
        /// Creates the data objects and the extension service, and stores the mode and callbacks.
        /// It then runs the shared reload path.
        /// </summary>
        public void Initialize(FilterMode filterMode, Action onFirstCellLoaded, Action onAllCellLoaded, Action<UserMonsterCellController> onCellTap)
        {

            userMonsterDao = new UserMonsterDao();
            monsterParameterDao = new MonsterParameterDao();
            monsterRecipeDao = new MonsterRecipeDao();
            configurationDao = new ConfigurationDao();
            userMaxMonsterStockExtendService = new UserMaxMonsterStockExtendService(configurationDao);

            this.filterMode = filterMode;

            this.onFirstCellLoaded = onFirstCellLoaded;
            this.onAllCellLoaded = onAllCellLoaded;

            this.onCellTap = onCellTap;

            Initialize();
        }

        /// <summary>
        /// Reloads with the mode and callbacks stored by the public Initialize. The coroutine
        /// destroys the old cells.
        /// </summary>
        public void Reset()
        {
            Initialize();
        }

        /// <summary>
        /// Loading, wrapping and sorting happen before any cell is created, so cells are laid out
        /// in sorted order. The count display uses the filtered monster count against the user's
        /// maximum stock, and it is set right before the caller's first-cell callback.
        /// </summary>
        private void Initialize()
        {
            lock (lockObject) {
                this.UserMonsters = ToWrappedUserMonsters(LoadUserMonster());
            }
            InitializeSort();
            this.CreateCellsToCurrentLayout(() =>
                {
                    var maxMonsterStockCount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.maxMonsterStockCount;
                    var monsterStockCount = UserMonsters.Count;
                    monsterListCountController.SetCount(monsterStockCount, maxMonsterStockCount);
                    onFirstCellLoaded();
                }
                , () =>
                {
                    onAllCellLoaded();
                }
            );
        }

        /// <summary>
        /// Removing the handlers before adding them keeps exactly one subscription each, even
        /// though Initialize runs again on Reset and after a stock extension.
        /// </summary>
        private void InitializeSort()
        {
            monsterListSortOptionGroupController.onSortOptionChange -= OnSortChange;
            monsterListSortOptionGroupController.onSortOptionChange -= SetMonsterListSortOptionGroupControllersCurrentIndex;
            monsterListSortOptionGroupController.onSortOptionChange += OnSortChange;
            monsterListSortOptionGroupController.onSortOptionChange += SetMonsterListSortOptionGroupControllersCurrentIndex;
            // Records the current kind so ApplyCurrentInfoType can choose the cell label, then
            // hands UserMonsters to that option's Sort.
            var current = monsterListSortOptionGroupController.GetCurrent();
            lock (lockObject) {
                CurrentSortKind = current.GetKind ();
                current.Sort (UserMonsters);
            }
        }

        /// <summary>
        /// Enhancement excludes Evolution-category monsters. Evolution keeps only monsters that
        /// have a recipe starting from their monster id. Date and Quest both keep only the Normal
        /// category. Any other value throws.
        /// </summary>
        private List<UserMonster> LoadUserMonster()
        {
            switch (filterMode)
            {
                case FilterMode.Enhancement:
                    return userMonsterDao.Select(um => um.monster.GetCategory() != Monster.Category.Evolution);
                case FilterMode.Normal:
                    return userMonsterDao.SelectAll();

                case FilterMode.Evolution:
                    return userMonsterDao.Select(um =>
                    {
                        var mrOption = monsterRecipeDao.FindByFromMonsterId(um.monster.id);
                        return mrOption.IsDefined();
                    });

                case FilterMode.Date:
                    return userMonsterDao.Select(um => um.monster.GetCategory() == Monster.Category.Normal);

                case FilterMode.Quest:
                    return userMonsterDao.Select(um => um.monster.GetCategory() == Monster.Category.Normal);

                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Every monster must have a parameter record. A missing one makes the whole load fail
        /// through GetOrException.
        /// </summary>
        private List<WrappedUserMonster> ToWrappedUserMonsters(List<UserMonster> userMonsters)
        {
            return userMonsters.Map(m =>
            {
                var mpOption = monsterParameterDao.FindBy(m.monster);
                return new WrappedUserMonster(m, mpOption.GetOrException());
            });
        }

        private void CreateCellsToCurrentLayout(Action onFirstCellLoaded, Action onAllLoaded)
        {
            StartCoroutine(CreateCellsToCurrentLayoutCoroutine(onFirstCellLoaded, onAllLoaded));
        }

        /// <summary>
        /// Waits one frame after showing the indicator before doing the heavy work.
        /// </summary>
        private IEnumerator<object> CreateCellsToCurrentLayoutCoroutine(Action onFirstCellLoaded, Action onAllLoaded)
        {

            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator(GetCustomIndicatorColor());

            yield return new WaitForEndOfFrame();

            // A snapshot, so a sort that reorders UserMonsters during a yield does not disturb
            // this loop.
            WrappedUserMonster[] _monsters = UserMonsters.ToArray();

            // -1 means no cell was selected. When one was selected, its id is used to point
            // CurrentCell at the matching new cell.
            long tempCurrentUserMonsterId = -1;
            if (CurrentCell != null)
                tempCurrentUserMonsterId = CurrentCell.WrappedUserMonster.UserMonster.id;

            // Clears all old children, including monster cells, empty slots and extension buttons,
            // before rebuilding.
            foreach (Transform child in monsterCellGridObject.transform)
            {
                Destroy(child.gameObject);
            }
            lock (lockObject) {
                this.AllCellsLoaded = false;
                this.Cells = new List<UserMonsterCellController> (_monsters.Length);
            }

            int count = 0;
            bool firstLoaded = false;

            foreach (WrappedUserMonster monster in _monsters)
            {
                GameObject cell = Instantiate(gridCellPrefab) as GameObject;
                UserMonsterCellController controller = cell.GetComponent<UserMonsterCellController>();
                ApplyCurrentInfoType(controller);
                controller.DetailEnable = true;
                controller.onTap += OnCellTap;
                controller.SetMonster(monster);
                controller.AnSyncImageLoad = true;
                controller.LoadImage();
                monsterCellGridObject.transform.AppendChild(cell.transform);
                lock (lockObject) {
                    if (tempCurrentUserMonsterId == controller.WrappedUserMonster.UserMonster.id)
                        CurrentCell = controller;
                    Cells.Add(controller);
                }

                // The first-cell callback fires only once per build, and never if the filtered
                // list is empty.
                if (!firstLoaded)
                {
                    firstLoaded = true;
                    onFirstCellLoaded();
                }

                count += 1;
                if (count % loadPerFrame == 0)
                    yield return new WaitForEndOfFrame();
            }
            // Extension cells come after the monster cells, and the loaded flag is set only after
            // that, so a sort cannot start while they are being added.
            AddEmptyCells();
            this.AllCellsLoaded = true;

            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();

            onAllLoaded();
        }

        private void OnCellTap(UserMonsterCellController cell)
        {
            onCellTap(cell);
        }

        /// <summary>
        /// A sort change made during loading still reorders UserMonsters, but the grid keeps its
        /// creation order until the next rebuild.
        /// </summary>
        private void SortCellsToCurrentLayout()
        {
            if (!AllCellsLoaded)
                return;
            StartCoroutine(SortCellsToCurrentLayoutCoroutine());
        }
        
        /// <summary>
        /// Matches each monster, in the new UserMonsters order, to its existing cell by user
        /// monster id and skips monsters with no cell. Every grid child not in that list is
        /// destroyed, which removes the empty slots and extension buttons. Those are added again
        /// after the cells have been moved.
        /// </summary>
        private IEnumerator<object> SortCellsToCurrentLayoutCoroutine()
        {
            var sortedCells = new List<UserMonsterCellController> ();
            foreach (var m in UserMonsters) {
                var ci = Cells.Find(c => c.WrappedUserMonster.UserMonster.id == m.UserMonster.id).ToOption ();
                if (ci.IsDefined ())
                    sortedCells.Add (ci.Get ());
            }

            foreach (Transform t in monsterCellGridObject.transform) {
                if (!sortedCells.Exists (c => c.transform == t))
                    Destroy (t.gameObject);
            }

            int count = 0;
            // Cells is rebuilt in the new order. Each cell is moved to the end of the grid in
            // turn, so the final sibling order matches UserMonsters.
            Cells.Clear ();
            foreach (var c in sortedCells) {
                c.transform.SetAsLastSibling ();
                ApplyCurrentInfoType (c);
                lock (lockObject) {
                    Cells.Add (c);
                }

                count++;
                if (count % sortLoadPerFrame == 0)
                    yield return new WaitForEndOfFrame();
            }
            AddEmptyCells ();
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
        }

        /// <summary>
        /// Maps the sort kind to what each cell displays. Any other kind leaves the cell's InfoType
        /// unchanged.
        /// </summary>
        private void ApplyCurrentInfoType(UserMonsterCellController cellController)
        {
            switch (CurrentSortKind)
            {
                case MonsterListSortOptionController.Kind.Level:
                    cellController.InfoType = UserMonsterCellController.Info.Level;
                    break;
                case MonsterListSortOptionController.Kind.Rarity:
                    cellController.InfoType = UserMonsterCellController.Info.Rarity;
                    break;
                case MonsterListSortOptionController.Kind.Element:
                    cellController.InfoType = UserMonsterCellController.Info.LevelOrRarity;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The empty-slot count is the maximum stock minus the loaded monsters: 100 and 87 give 13
        /// empty cells, followed by 5 extension buttons. The lists are reset even when nothing is
        /// added, which happens when the mode is not Normal or no empty prefab is assigned.
        /// </summary>
        private void AddEmptyCells()
        {
            var maxMonsterStockCount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.maxMonsterStockCount;
            int emptyLength = maxMonsterStockCount - UserMonsters.Count;
            int stockButtonLength = 5;

            lock (lockObject) {
                emptyCellInstances = new List<GameObject>(emptyLength);
                stockAddCellInstances = new List<GameObject>(stockButtonLength);
            }

            if (emptyCellPrefab != null && filterMode == FilterMode.Normal)
            {
                // 空きセル
                for (int i = 0; i < emptyLength; i++)
                {
                    GameObject cell = Instantiate(emptyCellPrefab) as GameObject;
                    cell.transform.SetParent(monsterCellGridObject.transform, false);
                    lock (lockObject) {
                        emptyCellInstances.Add (cell);
                    }
                }
                // 枠拡張ボタン
                for (int i = 0; i < stockButtonLength; i++)
                {
                    GameObject cell = Instantiate(stockAddCellPrefab) as GameObject;
                    Button button = cell.GetComponent<Button>();
                    // Each of the buttons opens the same extension flow.
                    button.onClick.AddListener(() =>
                    {
                        ExtendMaxMonsterStock();
                    });
                    cell.transform.SetParent(monsterCellGridObject.transform, false);
                    lock (lockObject) {
                        stockAddCellInstances.Add(cell);
                    }
                }
            }
        }

        /// <summary>
        /// Stops with a dialog once the current maximum has reached the configured limit. Otherwise
        /// it asks for confirmation, showing the stones held, the stones required, and the stock
        /// before and after. For example, 100 with an extension step of 10 shows 100 → 110.
        /// </summary>
        private void ExtendMaxMonsterStock()
        {
            var user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;

            var config = configurationDao.LoadOrException();
            var stone = config.extendMaxMonsterStockStone;
            var userStone = user.wallet.GetTotal();

            var monsterStockCount = user.maxMonsterStockCount;
            if(monsterStockCount >= config.limitMaxMonsterStock)
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", "これ以上拡張できません", null);
                return;
            }

            // The placeholders are numbered out of order: {2} and {3} are the stock counts, and
            // {0} and {1} are the stones.
            var message = String.Format(
                              "魔鉱石を使ってキャラクター枠を拡張しますか？\n\n" +
                              "キャラクター枠：{2} → {3}\n\n" +
                              "所持魔鉱石：{0}\n" +
                              "必要魔鉱石：{1}\n",
                              userStone,
                              stone,
                              monsterStockCount,
                              monsterStockCount + config.extendMaxMonsterStockCount
                          );


            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenConfirmPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", message, () =>
                {
                    // Compares the stone values captured when the popup opened, not values read
                    // again at confirmation.
                    if (stone > userStone)
                    {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", "魔鉱石が足りません", null);
                        return;
                    }

                    // After the service reports the change, a result dialog opens. Closing it
                    // reloads the list so the new empty slots appear.
                    userMaxMonsterStockExtendService.Extend((beforeUser, afterUser) =>
                        {
                            var extendMessage = String.Format("拡張しました\n\n{0} → {1}", beforeUser.maxMonsterStockCount, afterUser.maxMonsterStockCount);
                            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "完了", extendMessage, () =>
                                {
                                    this.Initialize();
                                });
                        });
                }
                , null
                , true
                );
        }

        /// <summary>
        /// Records the new kind, sorts the monster data, then rearranges the existing cells to
        /// match.
        /// </summary>
        private void OnSortChange(MonsterListSortOptionGroupController monsterListSortOptionGroupController, MonsterListSortOptionController sortOptionController)
        {
            lock (lockObject) {
                CurrentSortKind = sortOptionController.GetKind ();
                sortOptionController.Sort (UserMonsters);
            }
            SortCellsToCurrentLayout();
        }

        /// <summary>
        /// UserMonsterListによってMonsterListSortOptionGroupControllerのプロパティを更新するようにする
        /// </summary>
        private void SetMonsterListSortOptionGroupControllersCurrentIndex(MonsterListSortOptionGroupController monsterListSortOptionGroupController, MonsterListSortOptionController sortOptionController)
        {
            // Reads the index from the group passed by the event, which shadows the field, and
            // applies it to this controller's own group.
            var index = monsterListSortOptionGroupController.GetCurrentAsIndex();
            this.monsterListSortOptionGroupController.SetCurrentByIndex(index);
        }

        private Color GetCustomIndicatorColor()
        {
            // A 20% opaque black tint for the loading overlay.
            Color customColor = new Color();
            customColor.r = 0.0f;
            customColor.g = 0.0f;
            customColor.b = 0.0f;
            customColor.a = 0.2f;
            return customColor;
        }
    }

}
