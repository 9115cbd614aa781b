/*
 * Entry point of the friend screen: on Start it sets the global menu layout, builds the four DAOs
 * and the FriendService, and hands them to FriendUIController so every panel shares the same
 * instances. It then renders either right away or only after FriendService.UpdateData calls back,
 * depending on IsUpdated.
 */
namespace Selririx.Moefan.Controllers.Friend {
    public class FriendStageController : Selririx.Framework.SelririxMonoBehaviour {
        public FriendUIController friendUIController;
        private Selririx.Moefan.Data.Dao.UserFriendDao userFriendDao;
        private Selririx.Moefan.Services.FriendService friendService;

        void Start() {
            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.SetLayout(Selririx.Moefan.Managers.GlobalMenuManager.Layout.Friend);

            // Must run before RenderUI, because RenderUI reads userFriendDao and ChangeTab renders
            // panels that skip drawing until InitializeComponent has given them the DAOs.
            InitializeComponent();
            if (!friendService.IsUpdated()) {
                friendService.UpdateData(
                    delegate {
                        RenderUI();
                    },
                    null,
                    true
                );
            } else {
                RenderUI();
            }
        }

        private void RenderUI() {
            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.AndroidBackKeyManager>.Instance.PushBackKeyAction(
                delegate {
                    Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.SceneManager>.Instance.Load(
                        SceneNames.Home
                    );
                }
            );

            int friends = userFriendDao.SelectAll().Count;
            // A user with no friends lands on the add tab; anyone with at least one friend lands
            // on the list.
            if (friends == 0) {
                friendUIController.ChangeTab(FriendUIController.Tab.FriendAdd);
            } else {
                friendUIController.ChangeTab(FriendUIController.Tab.FriendList);
            }
        }

        private void InitializeComponent() {
            userFriendDao = new Selririx.Moefan.Data.Dao.UserFriendDao();

            Selririx.Moefan.Data.Dao.UserRecommendFriendDao userRecommendFriendDao = new Selririx.Moefan.Data.Dao.UserRecommendFriendDao();
            Selririx.Moefan.Data.Dao.UserFriendSentPetitionDao userFriendSentPetitionDao = new Selririx.Moefan.Data.Dao.UserFriendSentPetitionDao();
            Selririx.Moefan.Data.Dao.UserFriendReceivedPetitionDao userFriendReceivedPetitionDao = new Selririx.Moefan.Data.Dao.UserFriendReceivedPetitionDao();
            friendService = new Selririx.Moefan.Services.FriendService(userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao, userFriendReceivedPetitionDao);

            friendUIController.InitializeComponent(
                userFriendDao,
                userRecommendFriendDao,
                userFriendSentPetitionDao,
                userFriendReceivedPetitionDao,
                friendService
            );
        }
    }
}
