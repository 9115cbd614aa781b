/*
 * Runs the monster list screen in three modes. In Normal mode a tapped cell opens its detail,
 * while Sell and SelectLeaderMonster pass taps to their sub-controllers. catalogMode routes taps,
 * return handling and header text. ChangeUI hides the normal UI, and ResetCatalogMode hides the
 * active sub-controller and shows the normal UI again. Entering a mode pushes a back key action
 * that calls ExecReturn, and each sub-controller's finish callback deletes one entry. The value
 * stored under "MonsterList.InitMode" can send the screen straight into sell mode.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.Tutorial.MonsterList1;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Controllers.Common;

namespace Selririx.Moefan.Controllers.MonsterList
{
    public class MonsterCatalogController : SelririxMonoBehaviour
    {
        public GameObject userMonsterListPrefab;
        public GameObject monsterListObject;
        public Button returnButton;
        public string monsterListTitle = "キャラ一覧";
        public string monsterListDescription = "選択すると所持しているモン娘の情報が見れます。";
        public string monsterSellTitle = "売却";
        public string monsterSellDescription = "売却するモンスターを選択してください。";
        public string monsterChangeLeaderTitle = "推し娘変更";
        public string monsterChangeLeaderDescription = "推し娘にするモンスターを選択してください。";

        public GameObject normalModeUI;

        public MonsterCatalogSellController monsterCatalogSellController;
        public MonsterCatalogSelectLeaderController monsterCatalogSelectLeaderController;
        public Text titleText;
        public Text descriptionText;
        public TutorialMonsterListController tutorialMonsterListController;

        /// <summary>
        /// Defaults to Normal, the first enum value, until a mode change.
        /// </summary>
        private CatalogMode catalogMode;
        private UserMonsterListController userMonsterListController;

        private void Start()
        {
            GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.MonsterList);

            // This first back key entry leaves the screen, because ExecReturn in Normal mode loads
            // Home.
            AndroidBackKeyManager.Instance.PushBackKeyAction(new Action(() => { ExecReturn(); }));

            GameObject obj = Instantiate(userMonsterListPrefab);
            obj.transform.SetParent(monsterListObject.transform, false);
            userMonsterListController = obj.GetComponent<UserMonsterListController>();
            // The first callback does nothing. The second callback enables marks and the detail
            // button on every cell, then checks the stored init mode.
            userMonsterListController.Initialize(UserMonsterListController.FilterMode.Normal, () =>
            {
            }, () =>
            {
                // 売却一覧から抜けてくるとき
                userMonsterListController.Cells.ForEach(l =>
                {
                    l.MarkableProtect = true;
                    l.MarkableFavorite = true;

                    l.DetailOperableEnable = true;
                });

                // 「所持数が最大数に達しています」ダイアログからの遷移だった場合は、売却画面に直接飛ばす
                Option<OverMaxMonsterStockWindowController.InitMode> initMode = MemoryStorageManager.Instance.PopLoad<OverMaxMonsterStockWindowController.InitMode>("MonsterList.InitMode");
                if (initMode.IsDefined() && initMode.Get() == OverMaxMonsterStockWindowController.InitMode.Sell)
                {
                    OnChangeSellMode();
                }

            }, OnCellTap);
            ResetCatalogMode();

            if (tutorialMonsterListController.IsTutorial())
            {
                tutorialMonsterListController.StartTutorial(this);
            }
        }

        enum CatalogMode
        {
            Normal,
            Sell,
            SelectLeaderMonster
        }

        public void OnChangeSellMode()
        {
            ChangeUI(CatalogMode.Sell);

            // 全部表示した後なら、詳細ボタンを消す
            if (userMonsterListController.AllCellsLoaded)
            {
                userMonsterListController.Cells.ForEach(l =>
                {
                    l.DetailOperableEnable = false;
                });
            }

            // The sell sub-controller is shown after ChangeUI has set the mode, so taps already
            // route to it.
            ResetSellModeUI();

            AndroidBackKeyManager.Instance.PushBackKeyAction(new Action(() => { ExecReturn(); }));
        }

        private void ResetSellModeUI()
        {
            // On finish it saves Sell under the key the second Initialize callback pops, resets
            // the list and removes the sell back key entry. The screen is not returned to Normal
            // mode here.
            monsterCatalogSellController.Show(userMonsterListController, () =>
            {
                MemoryStorageManager.Instance.Save("MonsterList.InitMode", OverMaxMonsterStockWindowController.InitMode.Sell);
                userMonsterListController.Reset();

                AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
            });
        }

        public void OnChangeSelectLeaderMonsterMode()
        {
            ChangeUI(CatalogMode.SelectLeaderMonster);

            // 全部表示した後なら、詳細ボタンを消す
            if (userMonsterListController.AllCellsLoaded)
            {
                userMonsterListController.Cells.ForEach(l =>
                {
                    l.DetailOperableEnable = false;
                });
            }

            // On finish it returns to Normal mode before resetting the list, so the leader panel
            // is hidden first, then drops the back key entry pushed below.
            monsterCatalogSelectLeaderController.Show(userMonsterListController, () =>
            {
                ResetCatalogMode();
                userMonsterListController.Reset();

                // 一覧に戻すので戻る制御解除
                AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
            });

            // 戻る制御
            AndroidBackKeyManager.Instance.PushBackKeyAction(new Action(() => { ExecReturn(); }));
        }

        /// <summary>
        /// Routes a tap by the current mode. In the two sub-modes the sub-controller decides
        /// whether the tap selects the cell.
        /// </summary>
        public void OnCellTap(UserMonsterCellController cellController)
        {
            switch (catalogMode)
            {
                case CatalogMode.Normal:
                    cellController.ShowDetail();
                    break;
                case CatalogMode.SelectLeaderMonster:
                    monsterCatalogSelectLeaderController.OnCellTap(cellController);
                    break;
                case CatalogMode.Sell:
                    monsterCatalogSellController.OnCellTap(cellController);
                    break;
            }
        }

        /// <summary>
        /// 戻るボタンタップ時の処理.
        /// </summary>
        public void OnExecReturn()
        {
            // The on-screen button removes the top back key entry before running the same logic
            // the back key runs.
            AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();

            ExecReturn();
        }

        private void ExecReturn()
        {
            switch (catalogMode)
            {
                case CatalogMode.Normal:
                    SceneManager.Instance.Load(SceneNames.Home);
                    break;
                // Both sub-modes return to Normal. ExecReturn pushes nothing, and the Normal back
                // key entry pushed in Start stays in place.
                case CatalogMode.SelectLeaderMonster:
                    ResetCatalogMode();
                    break;
                case CatalogMode.Sell:
                    ResetCatalogMode();
                    break;
            }
        }

        /// <summary>
        /// Only sets the mode, hides the normal UI and updates the text. The caller must show the
        /// matching sub-controller.
        /// </summary>
        private void ChangeUI(CatalogMode mode)
        {
            catalogMode = mode;
            normalModeUI.SetActive(false);

            SetTextByMode();
        }

        private void ResetCatalogMode()
        {
            // Hides whichever sub-controller belongs to the mode being left, so that controller
            // restores its cell flags.
            if (catalogMode == CatalogMode.Sell)
            {
                monsterCatalogSellController.Hide();
            }

            if (catalogMode == CatalogMode.SelectLeaderMonster)
            {
                monsterCatalogSelectLeaderController.Hide();
            }

            catalogMode = CatalogMode.Normal;
            normalModeUI.gameObject.SetActive(true);

            // 全部表示した後なら、詳細ボタンを戻す
            if (userMonsterListController.AllCellsLoaded)
            {
                userMonsterListController.Cells.ForEach(l =>
                {
                    l.DetailOperableEnable = true;
                });
            }

            SetTextByMode();
        }

        private void SetTextByMode()
        {
            if (catalogMode == CatalogMode.Sell)
            {
                titleText.text = monsterSellTitle;
                descriptionText.text = monsterSellDescription;
            }
            else if (catalogMode == CatalogMode.SelectLeaderMonster)
            {
                titleText.text = monsterChangeLeaderTitle;
                descriptionText.text = monsterChangeLeaderDescription;
            }
            else
            {
                titleText.text = monsterListTitle;
                descriptionText.text = monsterListDescription;
            }
        }

        // チュートリアル用メソッド
        public List<UserMonsterCellController> GetCells()
        {
            return userMonsterListController.Cells;
        }
    }
}
