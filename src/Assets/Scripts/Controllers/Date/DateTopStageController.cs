/*
 * Drives the date top screen. It fills a profile panel for the monster picked in a list and shows
 * the remaining date points. On the date action it sends a finish-date request, stores the
 * returned records locally and moves to the talk scene. Start sets the menu layout, builds the
 * DAOs and services, then hands three callbacks to the list controller; one of them selects the
 * first cell and starts an emote polling coroutine. Each selection requests emote data
 * asynchronously; the callback writes the data into a shared field under a lock, and the coroutine
 * passes it to the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Tutorial.SubTutorial.SkillHeart;
using Selririx.Moefan.Controllers.Tutorial.SubTutorial.Date;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Date
{
	public class DateTopStageController : SelririxMonoBehaviour
	{
		public UserMonsterListController listController;
		public Text monsterName;
		public UserMonsterCellController userMonsterCellController;
		public Text loveLevel;
		public Text nextLovelevelRestLoveExp;
		public GameObject loveLevelMax;
		public Slider loveExpGauge;
		public ScrollRect profileScrollRect;
		public Text decriptionText;
		public DatePointHeartsController datePointHeartsController;
		public Text datePointText;
		public EmotePlayer emotePlayer;
		public SubTutorialSkillHeartController subTutorialSkillHeartController;
		public SubTutorialDateController subTutorialDateController;
		public SkillIconCellController skill1CellController;
		public SkillIconCellController skill2CellController;
		public SkillIconCellController skill3CellController;
		public SkillIconCellController leaderSkillCellController;
		public ReturnButtonController returnButtonController;
		public Vector2 favoriteMarkLocalPosition = new Vector2(-1f, 5f);
		public Vector2 favoriteMarkSizeDelta = new Vector2(60.44f, 62.81f);

		private const string DefaultMonsterName = "";
		private const string DefaultLoveLevel = "0";
		private const string DefaultNextLovelevelRestLoveExpText = "あと {0}";
		private const string DefaultDecriptionText = "";
		private readonly string SelectedTimeLineLabel = "嬉しい";

		/// <summary>
		/// Latest emote data from ReadEmote's callback that has not been loaded yet.
		/// MonitorEmoteData consumes it and sets it back to null, so if two deliveries arrive
		/// between polls only the later one is loaded.
		/// </summary>
		private byte[] bytes;
		/// <summary>
		/// Snapshot of the current user taken in Initialize; its datePoint feeds both the header
		/// text and Validation.
		/// </summary>
		private User user;
		/// <summary>
		/// Set by OnSelect and null until the first selection, which Validation checks before a
		/// date can start.
		/// </summary>
		private UserMonster selectedMonster;
		private UserMonsterCellController selectedCellController;
		private SubTutorialStatusDao subTutorialStatusDao;
		private UserMonsterDao userMonsterDao;
		private DateFinishResultDao dateFinishResultDao;
		private Configuration configuration;
		private UserMonsterLocalInfoService userMonsterLocalInfoService;
		private PresentReceiveService presentReceiveService;

		/*
		 * valiables which must be synchronized
		 */
		private object lockObject = new object();

		void Start()
		{
			GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.Date);

			Initialize();
		}

		void Initialize()
		{
			this.userMonsterDao = new UserMonsterDao();
			this.subTutorialStatusDao = new SubTutorialStatusDao();
			this.dateFinishResultDao = new DateFinishResultDao();
			this.userMonsterLocalInfoService = new UserMonsterLocalInfoService();

			this.presentReceiveService = new PresentReceiveService(
				new UserPresentDao(),
				this.userMonsterDao);

			var configurationDao = new ConfigurationDao();
			// The loaded configuration supplies the bust scale applied on every emote load.
			this.configuration = configurationDao.LoadOrException(null);

			this.user = UserDataManager.Instance.CurrentUser;

			// Placeholder texts and the real date point count are written before the list is set
			// up, so the panel is filled even before any monster is selected.
			InitializeInformation();

			// The first callback picks at most one of the date tutorial, the skill-heart tutorial
			// or the cached placement, then selects the first cell and starts the emote poller.
			// The second clears protect marks, lays out favorite marks and registers the back key
			// to return home. The third is the per-cell selection handler.
			listController.Initialize(UserMonsterListController.FilterMode.Date,
				new Action(() => {
					var subTutorialStatus = subTutorialStatusDao.LoadOrNew();

					if (!subTutorialStatus.finishedDate) {
						subTutorialDateController.StartSubTutorial();
					} else {
						// The skill-heart tutorial only runs once the date tutorial is finished,
						// and only when its own flag is unset and the user owns a monster of a
						// skill-heart category; otherwise the placement is shown.
						bool hasUserMonsterToSkillHeart = this.userMonsterDao.Find(t => t.monster.IsCategorySkillHeartOrAllSkillHeart()).IsDefined();

						if (!subTutorialStatus.finishedSkillHeart &&
							 hasUserMonsterToSkillHeart) {
							subTutorialSkillHeartController.StartSubTutorial();
						} else {
							TapjoyPlacementManager.Instance.ShowPlacementByCache(TapjoyPlacementManager.PlacementNames.DateTop, null);
						}
					}

					// OnSelectDefault reads Cells[0], so the list needs at least one cell when
					// this callback runs.
					OnSelectDefault();
					// Emote data that arrived before this point waits in the shared field and is
					// loaded on the coroutine's first pass.
					StartCoroutine(MonitorEmoteData());
				}),
				new Action(() => {
					foreach (var c in listController.Cells) {
						c.MarkableProtect = false;
						c.SetFavoriteMarkView(favoriteMarkLocalPosition, favoriteMarkSizeDelta);
					}

					AndroidBackKeyManager.Instance.PushBackKeyAction(() => {
						returnButtonController.ReturnHomeScene();
					});
				}),
				new Action<UserMonsterCellController>(OnSelect)
			);
		}

		void InitializeInformation()
		{
			monsterName.text = DefaultMonsterName;
			loveLevel.text = DefaultLoveLevel;
			nextLovelevelRestLoveExp.text = string.Format(DefaultNextLovelevelRestLoveExpText, 0);
			decriptionText.text = DefaultDecriptionText;
			datePointHeartsController.SetDatePoints(user.datePoint);
			datePointText.text = string.Format("あと{0}回", user.datePoint);
		}

		void OnSelect(UserMonsterCellController monsterCellController)
		{
			// Only one cell stays highlighted: the previous selection is cleared before the new
			// one is marked.
			if (this.selectedCellController != null) {
				this.selectedCellController.Selected = false;
			}

			this.selectedCellController = monsterCellController;
			this.selectedCellController.Selected = true;

			WrappedUserMonster wum = monsterCellController.WrappedUserMonster;
			this.selectedMonster = wum.UserMonster;

			monsterName.text = "{0}".Formats(this.selectedMonster.monster.name);
			this.userMonsterCellController.SetMonster(wum);
			this.userMonsterCellController.LoadImage();
			// The large preview cell hides protect and favorite marks and shows rarity instead.
			this.userMonsterCellController.MarkableProtect = false;
			this.userMonsterCellController.MarkableFavorite = false;
			this.userMonsterCellController.InfoType = UserMonsterCellController.Info.Rarity;

			SetLoveLevel();
			// The remainder text is set even at max level, where SetLoveLevel has just hidden it.
			this.nextLovelevelRestLoveExp.text = string.Format(DefaultNextLovelevelRestLoveExpText, wum.GetCurrentRemainExpToNextLoveLevel());
			SetLoveExpGaugeValue(monsterCellController);

			this.profileScrollRect.verticalNormalizedPosition = 1; // profileを先頭からにする
			this.decriptionText.text = this.selectedMonster.monster.description;

			// Skill
			List<SkillIconCellController> activeSkillIconCellControllers = new List<SkillIconCellController>() {
				this.skill1CellController,
				this.skill2CellController,
				this.skill3CellController
			};
			// All four slots are reset so no skill from the previous selection remains. wum.Skills
			// is mapped by index onto the three regular slots only, so it must not hold more than
			// three entries, and null entries leave their slot reset.
			List<SkillIconCellController> skillIconCellControllers = new List<SkillIconCellController>() {
				this.skill1CellController,
				this.skill2CellController,
				this.skill3CellController,
				this.leaderSkillCellController
			};

			foreach (SkillIconCellController sicc in skillIconCellControllers) {
				sicc.Reset();
			}

			List<UserSkill> skills = wum.Skills;
			for (int i = 0; i < skills.Count; i++) {
				if (skills[i] != null) {
					activeSkillIconCellControllers[i].SetSkill(skills[i]);
				}
			}

			// The leader skill is optional; when it is absent the slot stays reset.
			Option<UserSkill> leaderSkill = wum.LeaderSkill;
			if (leaderSkill.IsDefined()) {
				this.leaderSkillCellController.SetSkill(leaderSkill.Get());
			}

			// The result lands in bytes and is applied by MonitorEmoteData within about 0.3
			// seconds.
			ReadEmote(this.selectedMonster.monster.GetImageId());
		}

		void OnSelectDefault()
		{
			OnSelect(this.listController.Cells[0]);
		}

		/// <summary>
		/// Polls every 0.3 seconds for the life of this behaviour. It loads pending emote data with
		/// the configured bust scale and the fixed timeline label, then clears the field so the
		/// same data is not loaded twice.
		/// </summary>
		IEnumerator MonitorEmoteData()
		{
			while (true) {
				if (this.bytes != null) {
					// Loading and clearing happen under the lock shared with ReadEmote's callback,
					// so data delivered meanwhile waits until after the clear instead of being
					// wiped unloaded.
					lock (this.lockObject) {
						this.emotePlayer.LoadData(this.bytes);
						this.emotePlayer.bustScale = this.configuration.EmoteBustActionScale;
						this.emotePlayer.mainTimelineLabel = this.SelectedTimeLineLabel;

						this.bytes = null;	
					}
				}

				yield return new WaitForSeconds(0.3f);
			}
		}

		void ReadEmote(long imageId)
		{
			MonsterResourceManager.Instance.AnSyncReadEmote(imageId,
				false,
				(b) => {
					lock (this.lockObject) {
						this.bytes = b;	
					}
				});
		}

		void SetLoveLevel()
		{
			// Level 5 and above counts as the maximum: the number and remainder texts are hidden
			// and the max marker is shown. For example, level 3 shows "3" with the remainder
			// visible.
			if (this.selectedMonster.currentLoveLevel.level >= 5) {
				this.loveLevel.gameObject.SetActive(false);
				this.nextLovelevelRestLoveExp.gameObject.SetActive(false);
				this.loveLevelMax.gameObject.SetActive(true);
			} else {
				this.loveLevel.gameObject.SetActive(true);
				this.nextLovelevelRestLoveExp.gameObject.SetActive(true);
				this.loveLevelMax.gameObject.SetActive(false);
				this.loveLevel.text = string.Format("{0}", this.selectedMonster.currentLoveLevel.level);
			}
		}

		/// <summary>
		/// With no next level the gauge is a full 0..1 range. Otherwise it spans the current
		/// level's exp to the next level's; for example, current 100, next 250 and loveExp 180 fill
		/// it to about 53%.
		/// </summary>
		void SetLoveExpGaugeValue(UserMonsterCellController monsterCellController)
		{
			WrappedUserMonster wum = monsterCellController.WrappedUserMonster;
			MonsterLoveLevel currentLoveLevel = wum.UserMonster.currentLoveLevel;
			Option<MonsterLoveLevel> nextLoveLevel = wum.UserMonster.NextLoveLevel;

			this.loveExpGauge.minValue = 0;
			this.loveExpGauge.maxValue = 1;
			this.loveExpGauge.value = 1;

			nextLoveLevel.Each(l => {
				long loveExp = wum.UserMonster.loveExp;

				this.loveExpGauge.minValue = currentLoveLevel.exp;
				this.loveExpGauge.maxValue = l.exp;
				this.loveExpGauge.value = loveExp;

				// minまたはmaxの値を設定するとvalueがそれぞれに引っ張られるためバグりまくる。なので強引に再設定
				float tmp = this.loveExpGauge.value;
				// loveExp capped at the next level's exp is written, then the value read back is
				// restored, so the slider gets a fresh value write after both bounds are in place.
				this.loveExpGauge.value = Mathf.Min(loveExp, l.exp);
				this.loveExpGauge.value = tmp;
			});
		}

		/// <summary>
		/// Entry point for the date button. Validation shows its own alert and stops here when
		/// nothing is selected or no date points are left.
		/// </summary>
		public void OnDateExec()
		{
			if (!this.Validation()) {
				return;
			}

			ExecuteDateEnterSpot();
		}

		void ExecuteDateEnterSpot()
		{
			// The third argument is the MD5 hex digest of a fresh GUID, so each call sends a new
			// random token along with the monster id and its current love exp.
			var request = new DateTransactionFinishApiRequest(
				this.selectedMonster.id,
				this.selectedMonster.loveExp,
				Selririx.Moefan.Utils.Extensions.StringExtensions.ToMD5HexDigest(Guid.NewGuid().ToString("N")));

			var handler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<DateFinishResult>>(res => {
				var dateFinishResult = res.GetApiResponse().Data.entry;

				// insert dateFinishResult
				this.dateFinishResultDao.Save(dateFinishResult);

				// update user
				UserDataManager.Instance.Renew(dateFinishResult.afterUser);

				// update userMonster
				this.userMonsterDao.DeleteById(dateFinishResult.beforeUserMonster.id);
				// The monster record is replaced by deleting the before id and adding the after
				// entity.
				this.userMonsterDao.Add(dateFinishResult.afterUserMonster);

				// insert got userMonsters
				this.userMonsterDao.Add(
					dateFinishResult.treasureUserMonsters
					.Filter(l => !l.isInPresentBox)
					.Map(l => l.monster));

				// save last dated time
				this.userMonsterLocalInfoService.SetLastDatedTime(
					dateFinishResult.afterUserMonster.id,
					DateTime.Now);

				// present box contains
				if (dateFinishResult.treasureUserMonsters.Exists(l => l.isInPresentBox)) {
					// Treasure monsters flagged isInPresentBox are not added locally. Instead the
					// present service is told to refresh, once here however many such monsters
					// there are.
					this.presentReceiveService.ReserveUpdate();
				}

				// insert got user_monsters
				dateFinishResult.gotBonuses.ForEach(b => {
					// Bonuses follow the same split as treasures, but ReserveUpdate runs once for
					// each boxed bonus monster; a bonus with no monster adds nothing.
					b.UserMonster.Each(bum => {
						// 所持数オーバーならプレゼントボックスへ
						if (bum.isInPresentBox) {
							this.presentReceiveService.ReserveUpdate();
						} else {
							this.userMonsterDao.Add(bum.monster);
						}
					});
				});

				// Send KPI
				var monsterId = this.selectedMonster.monster.id;
				KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.DateStart, monsterId);

				// byInitial 初親愛達成（： 親愛度上昇）
				bool loveLevelUpFlag = (dateFinishResult.afterUserMonster.currentLoveLevel.level > dateFinishResult.beforeUserMonster.currentLoveLevel.level);

				// byInitial レベルが上がったらAPI投げる（親愛度アップ1～4）
				//親愛度上昇1：親愛度レベル1から2に上がった瞬間に送信
				//親愛度上昇2：親愛度レベル2から3に上がった瞬間に送信
				//親愛度上昇3：親愛度レベル3から4に上がった瞬間に送信
				//親愛度上昇4：親愛度レベル4から5に上がった瞬間に送信
				if (loveLevelUpFlag) {
					// Only the before level picks the event. A jump from 2 to 4 sends just
					// DateLevelUp2to3, and a before level outside 1 to 4 sends none.
					int preLoveLevel = dateFinishResult.beforeUserMonster.currentLoveLevel.level;

					switch (preLoveLevel) {
						case 1:
							KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.DateLevelUp1to2, monsterId);
							break;
						case 2:
							KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.DateLevelUp2to3, monsterId);
							break;
						case 3:
							KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.DateLevelUp3to4, monsterId);
							break;
						case 4:
							KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.DateLevelUp4to5, monsterId);
							break;
					}
				}

				// Runs last, after every local write and tracking call.
				this.ExecuteDate();
			}, res => {
				string errorCode = res.GetApiResponse().Error;
				if (errorCode == DateTransactionFinishApiRequest.ErrorCodeShortageDatePoint) {
					GlobalMenuManager.Instance.OpenDialogPopupWindow(
						"確認",
						DateTransactionFinishApiRequest.ErrorWordShortageDatePoint,
						null);
					return false;
				}

				return true;
			});
			handler.UseRetry = true;
			request.ApiRequestHandler = handler;
			request.Send();
		}

		void ExecuteDate()
		{
			// Fades to white over one second and loads the talk scene only once the fade ends.
			GlobalMenuManager.Instance.FadeOut(1f, Color.white, () => {
				SceneManager.Instance.Load(SceneNames.DateTalk);
			});
		}

		bool Validation()
		{
			if (selectedMonster == null) {
				GlobalMenuManager.Instance.OpenAlertPopupWindow(
					"エラー",
					"キャラクターが選択されていません。",
					null);
				return false;
			}

			// Checks the snapshot taken in Initialize; a zero or negative count blocks the request
			// before it is sent.
			if (this.user.datePoint <= 0) {
				GlobalMenuManager.Instance.OpenAlertPopupWindow(
					"エラー",
					"デートポイントが足りません。\nクエストに行ってデートポイントを集めよう。",
					null);
				return false;
			}

			return true;
		}
	}
}
