/*
 * Shared base for the friend screen's panels, holding the DAOs and FriendService they read from.
 * InitializeComponent stores them and sets componentInitialized; the panels shown here check that
 * flag and return early from Render and from send actions until it is set, so calls made before
 * setup do nothing.
 */
namespace Selririx.Moefan.Controllers.Friend.Panels {
    public abstract class AbstractPanelController : Selririx.Framework.SelririxMonoBehaviour {
        protected bool componentInitialized = false;
        protected Selririx.Moefan.Data.Dao.UserFriendDao userFriendDao;
        protected Selririx.Moefan.Data.Dao.UserRecommendFriendDao userRecommendFriendDao;
        protected Selririx.Moefan.Data.Dao.UserFriendSentPetitionDao userFriendSentPetitionDao;
        protected Selririx.Moefan.Data.Dao.UserFriendReceivedPetitionDao userFriendReceivedPetitionDao;
        protected Selririx.Moefan.Services.FriendService friendService;

        public void InitializeComponent(
            Selririx.Moefan.Data.Dao.UserFriendDao userFriendDao,
            Selririx.Moefan.Data.Dao.UserRecommendFriendDao userRecommendFriendDao,
            Selririx.Moefan.Data.Dao.UserFriendSentPetitionDao userFriendSentPetitionDao,
            Selririx.Moefan.Data.Dao.UserFriendReceivedPetitionDao userFriendReceivedPetitionDao,
            Selririx.Moefan.Services.FriendService friendService
        ) {
            this.userFriendDao = userFriendDao;
            this.userRecommendFriendDao = userRecommendFriendDao;
            this.userFriendSentPetitionDao = userFriendSentPetitionDao;
            this.userFriendReceivedPetitionDao = userFriendReceivedPetitionDao;
            this.friendService = friendService;
            this.componentInitialized = true;
        }
    }
}
