/*
 * Hidden debug panel. While not in debug mode, Update follows a held left button through the
 * rectangles in grestureRect in order, and after the last one it opens the debug window with the
 * stored account fields. The other public methods are actions for that window: changing battle
 * speed, opening a status view, finishing the tutorial through the API, re-downloading data,
 * loading scenes, deleting local data folders and toggling collision panels. Several of them call
 * EndDebugMode, which hides the window and resets the gesture so it must be done again.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Services;

namespace Selririx.Moefan.Utils
{
    public class SelririxDebug : SelririxMonoBehaviour
    {
        /// <summary>
        /// Gesture targets in the 1920x1080 space produced by FormatScreenSize, to be touched in
        /// array order.
        /// </summary>
        public Rect[] grestureRect;
        /// <summary>
        /// Index of the next rectangle to hit; reset to 0 when the button is released or debug mode
        /// ends.
        /// </summary>
        private int gestureProgress = 0;
        private bool isDebugMode = false;
        private float pressTime = 0;

        /// <summary>
        /// Reference resolution that FormatScreenSize maps screen pixels onto.
        /// </summary>
        float WINDOW_SIZE_WIDTH = 1920;
        float WINDOW_SIZE_HEIGHT = 1080;

        public GameObject debugWindow;
        public GameObject statusViewPrefab;
        private GameObject _statusViewObject;

        //  ユーザーのセーブデータ
        public Text userSaveDataText;

        // バトルスピード変更用のポップアッププレハブ
        public GameObject changeBattleSpeedPrefab;

        private bool showCollision = false;

        private AccountDao accountDao;

        public void Start()
        {
            accountDao = new AccountDao();
        }

        public void Update()
        {
            if (!isDebugMode)
            {
                // GetMouseButton is true on every frame the button is held, so a single drag can
                // pass through several rectangles in turn; GetMouseButtonUp is true only on the
                // release frame, when the held check is already false.
                if (Input.GetMouseButton(0))
                {
                    //  ジェスチャーパネルがアサインされていない場合は即時リターン

                    if (grestureRect.Length == 0)
                    {
                        return;
                    }

                    Vector2 before = Input.mousePosition;
                    Vector2 screenPos = FormatScreenSize(before);

                    // A touch outside the current rectangle keeps the progress; only a release
                    // resets it.
                    if (CheckJudgePos(screenPos, grestureRect[gestureProgress]))
                    {
                        gestureProgress++;
                        // After the last rectangle, ShowDebugMode sets isDebugMode, which stops
                        // this check until EndDebugMode.
                        if (gestureProgress >= grestureRect.Length)
                        {
                            ShowDebugMode();
                        }
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    gestureProgress = 0;
                }
            }

        }

        public void ShowDebugMode()
        {
            isDebugMode = true;
            debugWindow.SetActive(true);
            userSaveDataText.gameObject.SetActive(true);

            // 最新のユーザデータを取得
            var account = accountDao.Load().GetOrElse(new Models.Entities.Account());

            // UserIdの取得
            long userId = 0;
            // The user id stays 0 when there is no current user.
            if (UserDataManager.Instance.CurrentUser != null)
            {
                userId = UserDataManager.Instance.CurrentUser.id;
            }

            userSaveDataText.text = String.Format(
                "UserName:\n {0}\n\nPassword:\n {1}\n\nUserId:\n {2}\n\nResourceVer:\n {3}\n\nAccessToken:\n {4}\n\nRefreshToken:\n {5}"

                , account.username
                , account.password
                , userId
                , account.resourceVersion
                , account.accessToken
                , account.refreshToken
            );
        }

        public void EndDebugMode()
        {
            userSaveDataText.gameObject.SetActive(false);
            debugWindow.SetActive(false);
            isDebugMode = false;
            gestureProgress = 0;
        }

        public void ChangeBattleSpeed()
        {
            // 情報を書き換えるポップアップを表示する
            PopupWindowView view = GlobalMenuManager.Instance.OpenPopupWindow();
            // The popup content is a new instance of changeBattleSpeedPrefab, and the OK action
            // reads PopupWindowChangeBattleSpeed from it.
            view.Initialize("スピード変更", controller => {
                return GameObject.Instantiate(changeBattleSpeedPrefab);
            });
            
            view.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (controller, contentChild) => {
                PopupWindowChangeBattleSpeed speedView = contentChild.GetComponent<PopupWindowChangeBattleSpeed>();
                controller.Dismiss();
                
                BattleSpeedDao dao = new BattleSpeedDao();
                // On OK, copies the active speed, chain time and penalty time from the popup onto
                // the stored BattleSpeed and saves it.
                BattleSpeed speedData = dao.LoadOrException();
                speedData.activeSpeed = speedView.GetActiveSpeed();
                speedData.chainTime = speedView.GetChainTime();
                speedData.penartyTime = speedView.GetPenartyTime();
                dao.Save(speedData);
            }));
            
            view.AddAction(new PopupWindowAction(PopupWindowActionType.Cancel, (controller, contentChild) => {
                controller.Dismiss();
            }));
            
            view.Show();

            // The debug window closes as soon as the popup is shown, before the user answers it.
            EndDebugMode();
        }

        public void ShowStatusView()
        {
            // Only one status view exists at a time; a call while it exists does nothing, and
            // debug mode stays open.
            if (_statusViewObject == null)
            {
                _statusViewObject = Instantiate(statusViewPrefab) as GameObject;

                // 親の子として表示させる
                _statusViewObject.transform.SetParent(this.transform, false);     

                EndDebugMode();
            }
        }

        public void DestroyStatusView()
        {
            if (_statusViewObject != null)
            {
                Destroy(_statusViewObject);
                // Clearing the field lets ShowStatusView create a new view later.
                _statusViewObject = null;
            }
        }

        public void TutorialEnd()
        {
            TutorialFinishApiRequest request = new TutorialFinishApiRequest();

            // On success, the user entry in the response replaces the current user data; the
            // bad-request handler just returns true.
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<Models.Entities.User>>(
                onSuccess: (ApiRequest<ApiDataSimple<Models.Entities.User>> r) => {
                UserDataManager.Instance.Renew(r.GetApiResponse().Data.entry);
            }, 
            onBadReuqest: (ApiRequest<ApiDataSimple<Models.Entities.User>> a) => { return true; }
            );
            request.Send();
        }

        public void SyncData()
        {
            UserMonsterDao userMonsterDao = new UserMonsterDao();
            MonsterParameterDao monsterParameterDao = new MonsterParameterDao();
            MonsterRecipeDao monsterRecipeDao = new MonsterRecipeDao();
            UserPresentDao userPresentDao = new UserPresentDao();
            AreaDao areaDao = new AreaDao();
            QuestDao questDao = new QuestDao();
            ClearedQuestDao clearedQuestDao = new ClearedQuestDao();
            AlbumInfoDao albumInfoDao = new AlbumInfoDao();
            AlbumMonsterDao albumMonsterDao = new AlbumMonsterDao();
            UserFriendDao userFriendDao = new UserFriendDao();
            UserRecommendFriendDao userRecommendFriendDao = new UserRecommendFriendDao();
            UserFriendSentPetitionDao userFriendSentPetitionDao = new UserFriendSentPetitionDao();
            UserFriendReceivedPetitionDao userFriendReceivedPetitionDao = new UserFriendReceivedPetitionDao();
            BannerDao bannerDao = new BannerDao();
            UserAreaKeyDao userAreaKeyDao = new UserAreaKeyDao();
            UserUnlockAreaDao userUnlockAreaDao = new UserUnlockAreaDao();
            PlayedQuestDao playedQuestDao = new PlayedQuestDao();
            ConfigurationDao configurationDao = new ConfigurationDao();
            // Builds every DAO and service that DatabaseDownloadService needs, then runs the
            // download and shows an alert in its completion callback.
            Services.PresentReceiveService presentService = new PresentReceiveService(userPresentDao, userMonsterDao);
            QuestService questService = new QuestService(areaDao, questDao, clearedQuestDao, playedQuestDao, userAreaKeyDao, userUnlockAreaDao, new AreaCategoryMessageDao());
            FriendService friendService = new FriendService(userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao, userFriendReceivedPetitionDao);
            BannerDownloadService bannerService = new BannerDownloadService(bannerDao);
            DatabaseDownloadService loader = new DatabaseDownloadService(monsterParameterDao, monsterRecipeDao, userMonsterDao, albumInfoDao, albumMonsterDao, presentService, questService, friendService, bannerService, configurationDao);
            loader.ProcessDownload(() =>
            {
                GlobalMenuManager.Instance.OpenAlertPopupWindow("情報", "成功したよ");
            });
        }

        public void ReturnTitle()
        {
            SceneManager.Instance.Load(SceneNames.Title);
        }

        public void ReturnHome()
        {
            SceneManager.Instance.Load(SceneNames.Home);
        }

        public void GotoMonsterTest()
        {
            SceneManager.Instance.Load(SceneNames.MonsterTest);
        }

        public void AllReset()
        {
            // Deletes the DAT and TEMP folders under persistentDataPath recursively, then has
            // FileStorageManager set up its directories again.
            if (System.IO.Directory.Exists(Application.persistentDataPath + "/DAT"))
            {
                System.IO.Directory.Delete(Application.persistentDataPath + "/DAT", true);

            }
            if (System.IO.Directory.Exists(Application.persistentDataPath + "/TEMP"))
            {
                System.IO.Directory.Delete(Application.persistentDataPath + "/TEMP", true);
            }

            FileStorageManager.Instance.InitializeDirectory();
        }

        public void ShowCollisionView()
        {
            bool flag = true;
            GameObject[] collisions = GameObject.FindGameObjectsWithTag("CollisionPanel");
            foreach(var obj in collisions)
            {
                Color col = obj.GetComponent<Image>().color;
                // Each call sets every CollisionPanel image to alpha 0.5 when the panels are
                // hidden, or to 0 when they are shown.
                if(showCollision)
                {
                    col.a = 0f;
                }
                else
                {
                    col.a = 0.5f;
                }
                obj.GetComponent<Image>().color = col;
            }

            // XOR with true flips the flag.
            showCollision ^= flag;
        }

        private Vector2 FormatScreenSize(Vector2 beforeVec)
        {
            Vector2 vec;

            float scale = 1;

            // Letterbox mapping. If the screen is wider than 1920:1080, the height is scaled to
            // 1080 and the side bars are removed; otherwise the width is scaled to 1920 and the
            // top and bottom bars are removed. For a 2560x1080 screen the scale is 1, so x 1000
            // becomes 1000 - 320 = 680. In both branches y is then shifted down by 1080.
            if (Screen.width > Screen.height * WINDOW_SIZE_WIDTH / WINDOW_SIZE_HEIGHT)
            {
                scale = (WINDOW_SIZE_HEIGHT / Screen.height);
                vec.x = (beforeVec.x - (Screen.width - Screen.height * WINDOW_SIZE_WIDTH / WINDOW_SIZE_HEIGHT) / 2) * scale;
                vec.y = beforeVec.y * scale - WINDOW_SIZE_HEIGHT;
            }
            else
            {
                scale = (WINDOW_SIZE_WIDTH / Screen.width);
                vec.x = beforeVec.x * scale;
                vec.y = (beforeVec.y - (Screen.height - Screen.width * WINDOW_SIZE_HEIGHT / WINDOW_SIZE_WIDTH) / 2) * scale - WINDOW_SIZE_HEIGHT;
            }

            return vec;
        }

        private bool CheckJudgePos(Vector2 pos, Rect rect)
        {
            // Strict comparisons: a point exactly on an edge counts as outside.
            if (rect.x < pos.x && pos.x < (rect.x + rect.width) && rect.y < pos.y && pos.y < (rect.y + rect.height))
            {
                return true;
            }

            return false;
        }
    }
}
