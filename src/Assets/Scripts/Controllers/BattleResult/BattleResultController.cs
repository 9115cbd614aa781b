/*
 * Runs the result screen shown after a quest and then sends the player on to the next scene. Awake
 * takes the quest result, the selected quest and the selected area out of memory storage, and
 * Start plays a chain of callback-driven steps. Monster and user experience play first, then gold,
 * then treasure after a tap. Each newly completed mission gets a popup, then any difficulty-unlock
 * dialog, an optional friend request to the helper, and finally the emote character's talk.
 * Boolean flags set inside the callbacks tell OnTap which stage the screen is in. The button
 * handlers check the quest, area, monster stock and quest point before saving the selection and
 * loading the next scene.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterGet;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Controllers.Tutorial.BattleResult;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Views.UI.PopupWindow;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace Selririx.Moefan.Controllers.BattleResult {
  using Quest = Selririx.Moefan.Models.Entities.Quest;
  /// <summary>
  /// The public fields are scene references set from the inspector, and the DAOs and services are
  /// built in Awake. The remaining private fields hold the data popped from storage and the
  /// progress flags that the animation and popup callbacks set.
  /// </summary>
  public class BattleResultController : SelririxMonoBehaviour {
    public BattleMonsterResultContoller battleMonsterResultContoller;
    public BattleUserResultController battleUserResultController;
    public GameObject backgroundAreaObject;
    public GameObject missionResultPopupWindowPrefab;
    public GameObject emoteChracterObject;
    public CharacterTalkBalloonController characterTalkBalloonController;
    public TutorialBattleResultController tutorialBattleResultController;
    public Text areaNameText;
    public GameObject datePointGetAreaObject;
    public GameObject datePointNoneGetAreaObject;
    public GameObject operationButtonAreaObject;
    public GameObject nextButtonAreaObject;
    public GameObject monsterGetDirectorPrefab;
    public GameObject popupWindowFriendPetitionPrefab;
    public GameObject questPointGetPopupWindowPrefab;
    public GameObject overMaxMonsterStockWindowPrefab;
    private StoryReadDao storyReadDao;
    private ClearedQuestDao clearedQuestDao;
    private ConfigurationDao configurationDao;
    private UserUnlockAreaDao userUnlockAreaDao;
    private MonsterParameterDao monsterParameterDao;
    private UserMonsterDao userMonsterDao;
    private UserQuestPointRecoverService userQuestPointRecoverService;
    private QuestService questService;
    /// <summary>
    /// Server result of the finished quest, with the user, monsters and missions before and after
    /// it, plus opened quests and areas and the helper. Most of the steps below read from it.
    /// </summary>
    private QuestFinishResult questFinishResult;
    private Area selectedArea;
    private Quest selectedQuest;
    private UserMonster targetUserMonster;
    /// <summary>
    /// Talk script read in SetEmoteCharacter and played by ShowCharacterTalk; it stays null until
    /// FinishShowing has run.
    /// </summary>
    private DateResultStageController.DateResultTalk dateResultTalk;
    /// <summary>
    /// Set by the fade-out callback in GoToNextScene and polled by the LoadAsync predicate, so the
    /// new scene is only reported ready once the fade has finished.
    /// </summary>
    private bool isLoadedNextScene;
    /// <summary>
    /// Set on the first tap after the gold animation ends, so the treasure animation starts once
    /// only.
    /// </summary>
    private bool isFinishedGoldCountUp;
    /// <summary>
    /// Set after the friend-request step resolves; only then does a tap hide the emote character.
    /// </summary>
    private bool isFinishedShowing;
    /// <summary>
    /// The two exp flags are set by the callbacks started in RenderExpAndGoldGetAnimation, and
    /// RenderGoldGetAnimation reads both of them.
    /// </summary>
    private bool finishedMonsterExpAnimation;
    private bool finishedUserExpAnimation;
    /// <summary>
    /// Set when the gold animation completes; OnTap reads it to decide whether a tap may start the
    /// treasure stage.
    /// </summary>
    private bool finishedGoldAnimation;
    private bool finishedTreasureAnimation;
    /// <summary>
    /// Tween player on the emote character, used to play its "FadeOut" clip.
    /// </summary>
    private BasicTweenPlayer player;
    /// <summary>
    /// Each of the three storage reads sends the app back to Home and stops if its value is
    /// missing, so the later fields are only filled when every earlier read succeeded.
    /// </summary>
    void Awake() {
      storyReadDao = new StoryReadDao();
      clearedQuestDao = new ClearedQuestDao();
      configurationDao = new ConfigurationDao();
      userUnlockAreaDao = new UserUnlockAreaDao();
      monsterParameterDao = new MonsterParameterDao();
      userMonsterDao = new UserMonsterDao();
      userQuestPointRecoverService = new UserQuestPointRecoverService(configurationDao);
      // The quest service gets fresh DAO instances, except for the cleared-quest DAO, which it
      // shares with this controller.
      questService = new QuestService(new AreaDao(), new QuestDao(), clearedQuestDao, new PlayedQuestDao(), new UserAreaKeyDao(), new UserUnlockAreaDao(), new AreaCategoryMessageDao());
      var _questFinishResult = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<QuestFinishResult>(MemoryStorageManager.StorageKey.QuestFinishResult);
      if (!_questFinishResult.IsDefined()) {
        ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
        return;
      }
      questFinishResult = _questFinishResult.Get();
      var _selectedQuest = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<Quest>(MemoryStorageManager.StorageKey.SelectedQuest);
      if (!_selectedQuest.IsDefined()) {
        ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
        return;
      }
      selectedQuest = _selectedQuest.Get();
      var _selectedArea = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<Area>(MemoryStorageManager.StorageKey.SelectedArea);
      if (!_selectedArea.IsDefined()) {
        ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Home);
        return;
      }
      selectedArea = _selectedArea.Get();
      // Cached here so HideEmoteCharacter can play the fade without another component lookup.
      player = emoteChracterObject.GetComponent<BasicTweenPlayer>();
    }

    /// <summary>
    /// The action buttons stay hidden until the whole result sequence has been shown and the emote
    /// character has been tapped away.
    /// </summary>
    void Start() {
      operationButtonAreaObject.SetActive(false);
      // Records the quest as cleared before anything else, so CanGoToQuest passes when "one more"
      // is pressed.
      clearedQuestDao.Add(selectedQuest.id);
      SetTapjoyUserLevel();
      RenderExpAndGoldGetAnimation();
    }

    /// <summary>
    /// A tap has an effect at two points only: right after the gold animation, where it starts the
    /// treasure stage, and after the whole sequence, where it hides the character. Taps at any
    /// other moment do nothing.
    /// </summary>
    public void OnTap() {
      if (finishedGoldAnimation && !isFinishedGoldCountUp) {
        isFinishedGoldCountUp = true;
        RenderTreasureGetAnimation();
      } else if (isFinishedShowing) {
        nextButtonAreaObject.SetActive(false);
        HideEmoteCharacter(() => {
          if (tutorialBattleResultController.IsTutorial()) {
            tutorialBattleResultController.StartTutorial();
          } else {
            operationButtonAreaObject.SetActive(true);
          }
        });
      }
    }

    /// <summary>
    /// Builds the static parts of the screen first (area background, title, date-point area),
    /// starts the two result controllers, and then plays both exp animations at the same time once
    /// the fade-in has finished.
    /// </summary>
    void RenderExpAndGoldGetAnimation() {
      var backgroundImageId = selectedArea.backgroundImageId;
      var backgroundImage = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.ReadAreaBackground(backgroundImageId, "boss");
      var cloneBackground = GameObject.Instantiate(backgroundImage);
      cloneBackground.transform.SetParent(backgroundAreaObject.transform, false);
      string levelText;
      // Quest levels 1 to 3 map to the Normal, Hard and S-Hard labels; any other level leaves the
      // label empty.
      switch (selectedQuest.level) {
      case 1:
        levelText = "ノーマル";
        break;
      case 2:
        levelText = "ハード";
        break;
      case 3:
        levelText = "Sハード";
        break;
      default:
        levelText = string.Empty;
        break;
      }
      // For an area "A", level 2 and quest "Q", this gives "A(ハード)Q".
      areaNameText.text = "{0}({1}){2}".Formats(selectedArea.name, levelText, selectedQuest.name);
      // Exactly one of the two date-point areas is active: the "got" area for any nonzero
      // gotDatePoint, including a negative one.
      if (questFinishResult.gotDatePoint != 0) {
        datePointGetAreaObject.SetActive(true);
        datePointNoneGetAreaObject.SetActive(false);
      } else {
        datePointGetAreaObject.SetActive(false);
        datePointNoneGetAreaObject.SetActive(true);
      }
      battleMonsterResultContoller.Initialize(questFinishResult);
      battleUserResultController.Initialize(questFinishResult, selectedQuest);
      // Both exp animations start in the fade-in callback, and each one calls
      // RenderGoldGetAnimation from its own completion callback.
      ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.5f, Color.black, () => {
        battleMonsterResultContoller.LevelUp(() => {
          finishedMonsterExpAnimation = true;
          RenderGoldGetAnimation();
        });
        battleUserResultController.RenderExpAnimation(() => {
          finishedUserExpAnimation = true;
          RenderGoldGetAnimation();
        });
      });
    }

    void RenderGoldGetAnimation() {
      if (finishedMonsterExpAnimation && finishedUserExpAnimation) {
        return;
      }
      // On completion it only sets the flag; the next stage then waits for a player tap in OnTap.
      battleUserResultController.RenderGoldAnimation(() => {
        finishedGoldAnimation = true;
      });
    }

    /// <summary>
    /// When the treasure animation completes, the popup chain starts after a half-second pause.
    /// </summary>
    void RenderTreasureGetAnimation() {
      battleUserResultController.RenderTreasureAnimation(() => {
        finishedTreasureAnimation = true;
        RenderPopUpWindow();
      });
    }

    void RenderPopUpWindow() {
      Wait(() => {
        RenderMissionResult();
      });
    }

    /// <summary>
    /// The character must be chosen in SetEmoteCharacter before ShowCharacterTalk runs, because the
    /// talk reads targetUserMonster and dateResultTalk.
    /// </summary>
    void RenderEmoteAnimation() {
      SetEmoteCharacter();
      ShowCharacterTalk();
    }

    void RenderMissionResult() {
      StartCoroutine(RenderMissionResultCoroutine());
    }

    /// <summary>
    /// Shows one popup for each mission that was incomplete before the quest and complete after it,
    /// waiting for each popup to close before opening the next, and then moves on to the quest-open
    /// dialogs.
    /// </summary>
    IEnumerator RenderMissionResultCoroutine() {
      var beforeMissions = questFinishResult.beforeQuest.missions;
      var afterMissions = questFinishResult.afterQuest.missions;
      var notCompletedMissions = beforeMissions.FindAll(m => !m.isCompleted);
      // Gives one option per previously incomplete mission; it is empty when the mission with that
      // id is not completed in afterQuest. For example, if missions 1 and 2 were open and only 2
      // is completed afterwards, the list is [empty, mission 2].
      var clearedMissions = notCompletedMissions.ConvertAll(m => {
        return afterMissions.FindOption(mm => mm.id == m.id && mm.isCompleted);
      });
      // Only monsters received for the first time, excluding the skill-heart categories, get the
      // full monster-get scene after their mission popup.
      var gotFirstMonsters = questFinishResult.missionUserMonsters.FindAll(delegate(GotUserMonster m) {
        return m.isFirst && !m.monster.monster.IsCategorySkillHeartOrAllSkillHeart();
      });
      var isRendered = false;
      foreach (var _clearedMission in clearedMissions) {
        if (!_clearedMission.IsDefined()) {
          continue;
        }
        var clearedMission = _clearedMission.Get();
        // List.Find gives null when no first-time monster matches the reward item id, and the
        // popup then skips the monster scene.
        var firstGetMonster = gotFirstMonsters.Find(fm => {
          return fm.monster.monster.id == clearedMission.reward.itemId;
        });
        // The popup's finish callback clears isRendered, and the loop below yields one frame at a
        // time until that happens, which keeps the popups in sequence.
        CreateMissionResultPopupWindow(clearedMission, firstGetMonster, () => {
          isRendered = false;
        });
        isRendered = true;
        while (isRendered) {
          yield return null;
        }
      }
      RenderQuestOpen();
    }

    /// <summary>
    /// The Hard unlock dialog wins over S-Hard when both are present; each branch waits half a
    /// second before the friend-request step.
    /// </summary>
    void RenderQuestOpen() {
      if (questFinishResult.openedQuests.Exists(q => q.level == 2 && q.priority == 1)) {
        // ハード解放
        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", "ハードが解放されました", () => {
          Wait(() => {
            RenderFriendRequest();
          });
        });
      } else if (questFinishResult.openedQuests.Exists(q => q.level == 3 && q.priority == 1)) {
        // Sハード解放
        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", "Sハードが解放されました", () => {
          Wait(() => {
            RenderFriendRequest();
          });
        });
      } else {
        // 通常
        Wait(() => {
          RenderFriendRequest();
        });
      }
    }

    /// <summary>
    /// OK closes the popup and then runs onFinish, either straight away or, for a first-time
    /// monster, after a fade-out and the monster-get scene, whose object is destroyed before
    /// onFinish is called.
    /// </summary>
    void CreateMissionResultPopupWindow(QuestMission mission, GotUserMonster firstGetMonster, Action onFinish) {
      var popupWindow = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
      popupWindow.Initialize("ミッション達成", c => {
        var obj = Instantiate(missionResultPopupWindowPrefab) as GameObject;
        var controller = obj.GetComponent<MissionResultController>();
        controller.Initialize(mission);
        return obj;
      });
      popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (controller, contentChild) => {
        controller.Dismiss();
        if (firstGetMonster != null) {
          ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.3f, () => {
            var obj = Instantiate(monsterGetDirectorPrefab) as GameObject;
            var directionController = obj.GetComponent<MonsterGetDirectionController>();
            var monster = firstGetMonster.monster;
            // GetOrException throws if the monster has no parameter row, in which case onFinish is
            // never reached.
            var monsterParameter = monsterParameterDao.FindBy(monster).GetOrException();
            var wrappedUserMonster = new WrappedUserMonster(monster, monsterParameter);
            directionController.Initialize(wrappedUserMonster, true, false);
            directionController.Render(() => {
              Destroy(obj);
              onFinish();
            });
          });
        } else {
          onFinish();
        }
      }));
      popupWindow.Show(true);
    }

    /// <summary>
    /// Ends the result sequence: it starts the character talk and sets the flag that lets the next
    /// tap hide the character.
    /// </summary>
    void FinishShowing() {
      RenderEmoteAnimation();
      isFinishedShowing = true;
    }

    /// <summary>
    /// The new level is reported to the KPI manager only when the quest changed the user's level.
    /// </summary>
    void SetTapjoyUserLevel() {
      var beforeUserLevel = questFinishResult.beforeUser.currentLevel.level;
      var afterUserLevel = questFinishResult.afterUser.currentLevel.level;
      if (beforeUserLevel != afterUserLevel) {
        ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetUserLevel(afterUserLevel);
      }
    }

    /// <summary>
    /// Picks one of the current user's monsters from the post-quest list, stores its id for the
    /// Home greeting, and loads that monster's result talk script from JSON.
    /// </summary>
    void SetEmoteCharacter() {
      var afterUserId = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.id;
      var targetMonsters = questFinishResult.afterUserMonsters.Filter(um => um.userId == afterUserId);
      // Ordering by a random key for each element shuffles the list, and First takes one monster;
      // First throws if the user has no monster in the list.
      targetUserMonster = targetMonsters.OrderBy(_ => UnityEngine.Random.Range(0, targetMonsters.Count)).First();
      ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.HomeGreetingUserMonsterIdFromResult, targetUserMonster.id);
      var preCalicoFileName = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadQuestFinishResultScenario(targetUserMonster.monster.GetImageId());
      dateResultTalk = JsonReader.Deserialize<DateResultStageController.DateResultTalk>(preCalicoFileName);
      characterTalkBalloonController.SetCharacterEmote(targetUserMonster.monster.GetImageId(), false);
    }

    void ShowCharacterTalk() {
      var monsterName = targetUserMonster.monster.name;
      characterTalkBalloonController.DisplayOn(targetUserMonster.monster.GetImageId(),
                                               monsterName,
                                               dateResultTalk.timeLine,
                                               dateResultTalk.talk,
                                               dateResultTalk.voice, null);
    }

    /// <summary>
    /// DisplayOff runs right after the fade starts, not in its callback, so the balloon closes
    /// while the character is still fading out.
    /// </summary>
    void HideEmoteCharacter(Action callback) {
      Debug.Log("---------------- BattleResultController Call FadeOut");
      player.Play("FadeOut", () => {
        Debug.Log("---------------- BattleResultController CallBack DisplayOff");
        emoteChracterObject.SetActive(false);
        callback();
      });
      Debug.Log("---------------- BattleResultController Call DisplayOff");
      characterTalkBalloonController.DisplayOff();
    }

    /// <summary>
    /// The friend offer appears only when a helper took part who is not already a friend. Every
    /// path, whether accepted, declined, failed or skipped, ends in FinishShowing.
    /// </summary>
    void RenderFriendRequest() {
      if (questFinishResult.helperUser != null && !questFinishResult.helperUser.isFriend) {
        var helperUserCode = questFinishResult.helperUser.user.id;
        var request = new UserFriendPetitionSendApiRequest(helperUserCode);
        // The request handler is attached before the popup is shown, and it is sent only if the
        // player answers Yes.
        request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<UserFriendSentPetition>>(success => {
          ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "申請しました", () => {
            FinishShowing();
          });
        }, badRequest => {
          // Each known error code opens its own message dialog that ends in FinishShowing, and
          // returns false. Any other code returns true to the handler without calling
          // FinishShowing.
          var error = badRequest.GetApiResponse().Error;
          if (error == UserFriendPetitionSendApiRequest.ErrorCodeExceedLimitForOwn) {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", UserFriendPetitionSendApiRequest.ErrorWordExceedLimitForOwn, () => {
              FinishShowing();
            });
            return false;
          }
          if (error == UserFriendPetitionSendApiRequest.ErrorCodeExceedLimitForOther) {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", UserFriendPetitionSendApiRequest.ErrorWordExceedLimitForOther, () => {
              FinishShowing();
            });
            return false;
          }
          if (error == UserFriendPetitionSendApiRequest.ErrorCodeExceedPetitionLimitForOwn) {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", UserFriendPetitionSendApiRequest.ErrorWordExceedPetitionLimitForOwn, () => {
              FinishShowing();
            });
            return false;
          }
          if (error == UserFriendPetitionSendApiRequest.ErrorCodeExceedPetitionLimitForOther) {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", UserFriendPetitionSendApiRequest.ErrorWordExceedPetitionLimitForOther, () => {
              FinishShowing();
            });
            return false;
          }
          if (error == UserFriendPetitionSendApiRequest.ErrorCodeAlreadyPetitioned) {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", UserFriendPetitionSendApiRequest.ErrorWordAlreadyPetitioned, () => {
              FinishShowing();
            });
            return false;
          }
          if (error == UserFriendPetitionSendApiRequest.ErrorCodeAlreadyFriend) {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", UserFriendPetitionSendApiRequest.ErrorWordAlreadyFriend, () => {
              FinishShowing();
            });
            return false;
          }
          return true;
        });

        CreateFriendPetitionPopup(() => {
          request.Send();
        }, () => {
          FinishShowing();
        });
      } else {
        FinishShowing();
      }
    }

    /// <summary>
    /// Yes and No each close the popup first and then run their action.
    /// </summary>
    void CreateFriendPetitionPopup(Action yesAction, Action noAction) {
      var popupWindow = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
      popupWindow.Initialize("確認", controller => {
        var obj = Instantiate(popupWindowFriendPetitionPrefab) as GameObject;
        var friendController = obj.GetComponent<PopupWindowFriendPetition>();
        friendController.Initialize(questFinishResult.helperUser);
        return obj;
      });
      popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.Yes, (view, content) => {
        view.Dismiss();
        yesAction();
      }));
      popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.No, (view, content) => {
        view.Dismiss();
        noAction();
      }));
      popupWindow.Show(true);
    }

    /// <summary>
    /// Checks quest point against the level maximum first; if the cost is within that maximum but
    /// above the user's current points, a recovery offer is shown instead of continuing.
    /// </summary>
    void ValidateQuestPoint(Quest quest, Action onSuccess, Action onFailure) {
      var currentUser = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
      if (quest.questPoint > currentUser.currentLevel.maxQuestPoint) {
        // 最大魔力量を超える場合はキャンセル
        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "最大魔力が足りません\nもっとレベルをあげましょう", null);
        return;
      }
      if (quest.questPoint > currentUser.questPoint) {
        RecoverQuestPoint(currentUser, onSuccess, onFailure);
      } else {
        onSuccess();
      }
    }

    /// <summary>
    /// Confirming the offer either leads to buying stones, when the cost is above the user's total,
    /// or recovers the quest point through the service and shows the before and after values.
    /// </summary>
    void RecoverQuestPoint(User currentUser, Action onSuccess, Action onFailure) {
      var stone = configurationDao.LoadOrException().recoverQuestPointStone;
      var userStone = currentUser.wallet.GetTotal();
      var message = string.Format("魔力が足りません\n魔鉱石を使って回復しますか？\n\n所持魔鉱石：{0}\n必要魔鉱石：{1}", userStone, stone);
      ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenConfirmPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", message, delegate() {
        // Example: with a cost of 5 and a total of 3, the purchase prompt is shown; with a total
        // of 5 or more, the recovery runs.
        if (stone > userStone) {
          ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenConfirmPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", "魔鉱石が足りません。\n購入しますか？", delegate() {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPaymentWindow(onFailure, onFailure);
          }, null, /* enableCancelButton = */true);
        } else {
          userQuestPointRecoverService.Recover((beforeUser, afterUser) => {
            // The amount added is computed as after minus before; for example, 12 to 60 shows +48.
            OpenDialogPopupWindowQuestPointRecover(beforeUser.questPoint, afterUser.questPoint, afterUser.questPoint - beforeUser.questPoint, () => {
              onSuccess();
            });
          });
        }
      }, null, true);
    }

    /// <summary>
    /// The callback runs after the popup has been dismissed.
    /// </summary>
    void OpenDialogPopupWindowQuestPointRecover(int before, int after, int add, Action callback = null) {
      var popupWindow = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
      popupWindow.Initialize("完了", c => {
        var obj = Instantiate(questPointGetPopupWindowPrefab) as GameObject;
        var controller = obj.GetComponent<PopupWindowQuestPointGet>();
        controller.Initialize("回復しました", before, after, add);
        return obj;
      });
      popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (controller, contentChild) => {
        controller.Dismiss();
        if (callback != null) {
          callback();
        }
      }));
      popupWindow.Show(true);
    }

    /// <summary>
    /// An area is reachable when it is open at the current time and either needs no key or has at
    /// least one unlock record whose expiry time is still in the future.
    /// </summary>
    bool CanGoToArea(Area area) {
      if (!area.IsOpened(DateTime.Now)) {
        Debug.Log("area.id is not opened: " + area.id);
        return false;
      }
      if (!area.IsNeedAreKey()) {
        Debug.Log("area.id does not need key: " + area.id);
        return true;
      }
      var userUnlockAreas = userUnlockAreaDao.SelectByAreaId(area.id);
      var expiryDates = userUnlockAreas.Map(un => un.ExpiryTime());
      // An area that needs a key but has no unlock record is treated as locked.
      if (expiryDates.Count == 0) {
        Debug.Log("area.id is locked: " + area.id);
        return false;
      }
      // One unlock record that has not expired is enough; all expired records give false below.
      if (expiryDates.Any(t => t > DateTime.Now)) {
        Debug.Log("area.id is unlocked: " + area.id);
        return true;
      }
      Debug.Log("area.id is not unlocked: " + area.id);
      return false;
    }

    /// <summary>
    /// Passes only for quests recorded as cleared; Start records the current quest before this can
    /// be called.
    /// </summary>
    bool CanGoToQuest(Quest quest) {
      if (clearedQuestDao.IsClearedByQuestId(quest.id)) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Checks run in this order: quest cleared, area reachable, monster stock, and then quest
    /// point. The selection is saved for the preparation scene only when all of them pass.
    /// </summary>
    public void OnTouchOneMoreButton() {
      if (!CanGoToQuest(selectedQuest)) {
        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow("エラー", "クエストが有効ではありません。", null);
        return;
      }
      if (!CanGoToArea(selectedArea)) {
        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow("エラー", "エリアが有効ではありません。", null);
        return;
      }
      ValidateMonsterStock(() => {
        ValidateQuestPoint(selectedQuest, () => {
          ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.SelectedArea, selectedArea);
          ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.SelectedQuest, selectedQuest);
          GoToNextScene(SceneNames.QuestPreparation);
        }, () => {
          ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "クエストを移動していません。");
        });
      });
    }

    /// <summary>
    /// With 100 monsters and a maximum of 100, the stock is treated as full and the overlay is
    /// shown, with onSuccess passed to it; below the maximum, onSuccess runs at once.
    /// </summary>
    void ValidateMonsterStock(Action onSuccess) {
      var count = userMonsterDao.SelectAll().Count;
      var maxMonsterStockCount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.maxMonsterStockCount;
      if (count >= maxMonsterStockCount) {
        var controller = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenOverlay<OverMaxMonsterStockWindowController>(overMaxMonsterStockWindowPrefab);
        controller.SetContextName("クエストに行けません");
        controller.Open(onSuccess);
      } else {
        onSuccess();
      }
    }

    /// <summary>
    /// Saves the area and each area the quest opened before loading the quest top scene.
    /// </summary>
    public void OnTouchOtherQuestButton() {
      if (!CanGoToArea(selectedArea)) {
        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenAlertPopupWindow("エラー", "エリアが有効ではありません。", null);
        return;
      }
      ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.SelectedArea, selectedArea);
      questFinishResult.OpenedArea.Each(area => {
        ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(QuestService.OpenedArea, area);
      });
      GoToNextScene(SceneNames.QuestTop);
    }

    public void OnTouchHomeButton() {
      GoToNextScene(SceneNames.Home);
    }

    /// <summary>
    /// If the quest has an end-of-quest story that has not been read, the story scene is loaded
    /// instead, and the requested scene is saved as its next scene. The story is marked read before
    /// it plays.
    /// </summary>
    void GoToNextScene(SceneNames nextScene) {
      GC.Collect();
      Resources.UnloadUnusedAssets();
      var storyPlan = new QuestResourceManager.StoryPlan(selectedQuest.id, QuestResourceManager.StoryPlan.Type.QuestEnd);
      var effectiveNextScene = nextScene;
      if (ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.IsScenarioExist(storyPlan) &&
          !storyReadDao.IsReadByIdAndType(storyPlan.questId, storyPlan.type.ToString())) {
        ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.StoryPlan, storyPlan);
        ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.StoryPlanNextScene, effectiveNextScene);
        storyReadDao.Save(storyPlan.questId, storyPlan.type.ToString());
        effectiveNextScene = SceneNames.BattleStory;
      }
      // LoadAsync polls this predicate, which stays false until the fade-out callback sets
      // isLoadedNextScene.
      var loading = ApplicationSelririxMonoBehaviour<SceneManager>.Instance.LoadAsync(effectiveNextScene, progress => {
        return isLoadedNextScene;
      });
      // The fade-out, and with it the flag the predicate waits on, starts only when LoadAsync
      // returns true.
      if (loading) {
        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(1f, Color.black, () => {
          isLoadedNextScene = true;
        });
      }
    }

    /// <summary>
    /// Runs the callback after half a second on a coroutine, which is the pause between steps in
    /// the result sequence.
    /// </summary>
    void Wait(Action callback) {
      StartCoroutine(_Wait(callback));
    }

    IEnumerator _Wait(Action callback, float second = 0.5f) {
      yield return new WaitForSeconds(second);
      callback();
    }
  }
}
