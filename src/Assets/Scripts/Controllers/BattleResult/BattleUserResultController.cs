/*
 * Drives the user part of the battle result screen. Initialize must come first: it stores the
 * quest finish result and the chosen quest, gives the before and after user data to the exp gauge,
 * and gives the gained monsters to the treasure controller. The three Render methods each run one
 * animation (exp, gold, treasures) and then call their callback, so a caller can chain them one
 * after another. SkipAllAnimation sets the forward flag on both counters. The exp and gold renders
 * then return at once, and a running gold count-up jumps to its final value.
 */
using UnityEngine;
using UniRx;
using Selririx;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player;
using Selririx.Moefan.Views.UI;

namespace Selririx.Moefan.Controllers.BattleResult {
  using Quest = Selririx.Moefan.Models.Entities.Quest;
  public class BattleUserResultController : SelririxMonoBehaviour {
    public TreasuresController treasuresController;
    public UnityEngine.UI.Text levelText;
    public Common.CounterController lootExpAmount;
    public Common.UserExpGaugeController userExpGuageController;
    public Common.CounterController lootGoldAmount;
    public GameObject levelUpEffectPrefab;
    public Vector3 levelUpEffectPosition;
    public GameObject levelUpEffectContainerObject;
    public GameObject missionResultPopupWindowPrefab;

    private float fadeGoingToHomeSecond = 1.0f;
    float countUpTime = 1.0f;
    bool isFinishedShowing = false;
    bool isLoadedHome = false;

    // 判定結果（判定前のユーザの情報を取るため）
    QuestFinishResult finishResult;
    // 挑戦したクエスト
    Quest quest;
    // 会話結果
    private StoryReadDao storyReadDao;
    // クエストクリア結果
    private ClearedQuestDao clearedQuestDao;
    // 育成したか
    private UserMonster targetUserMonster = null;
    // 育成した際の会話結果
    private Date.DateResultStageController.DateResultTalk dateResultTalk;

    public void Initialize(QuestFinishResult questFinishResult, Quest selectedQuest) {
      this.finishResult = questFinishResult;
      this.quest = selectedQuest;
      this.userExpGuageController.Initialize(this.finishResult.beforeUser, this.finishResult.afterUser);
      this.treasuresController.Initialize(this.finishResult.treasureUserMonsters);
    }

    public void RenderExpAnimation(System.Action callback) {
      // When a skip has already been requested, the callback runs at once and no sound or gauge
      // animation starts.
      if (lootExpAmount.IsRequestedToForward) {
        callback();
        return;
      }
      AudioClip countUpSE = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleResultCountUpExp);
      AudioManager.PlayForLoopSE(countUpSE);
      int currentLevel = finishResult.beforeUser.currentLevel.level;
      SetLevel(currentLevel);
      // totalExp is the exp not yet added to the counter; the progress handler below lowers it as
      // the gauge advances.
      long totalExp = finishResult.afterUser.exp - finishResult.beforeUser.exp;
      userExpGuageController.Progress(1.0f,
      (long deltaExp) => {
        // The gauge reports the remaining exp, and the counter gains the drop since the last
        // report. For example, totalExp 100 and a report of 70 add 30 to the counter, and totalExp
        // becomes 70.
        var deltaNum = totalExp - deltaExp;
        lootExpAmount.AddNum(deltaNum);
        totalExp -= deltaNum;
      },
      (long overExp) => {
        // Runs once for each level gained, so several level-ups show one effect each and step the
        // displayed level up by one at a time.
        GameObject effect = Instantiate(levelUpEffectPrefab, levelUpEffectPosition, base.transform.rotation) as GameObject;
        levelUpEffectContainerObject.AppendChild(effect);
        currentLevel++;
        SetLevel(currentLevel);
      },
      () => {
        // Stops the looping count-up sound started above before reporting completion.
        AudioManager.StopLoopedSE();
        callback();
      });
    }

    private void SetLevel(int level) {
      this.levelText.text = "{0}".Formats(level);
    }

    public void RenderGoldAnimation(System.Action callback) {
      if (lootGoldAmount.IsRequestedToForward) {
        callback();
        return;
      }
      // A gold gain of zero skips the sound and the count-up and goes straight to the callback.
      if (finishResult.gotGold == 0) {
        callback();
        return;
      }
      AudioClip countUpSE = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleResultCountUpGold);
      AudioManager.PlayForLoopSE(countUpSE);
      // Passing countUpTime (one second) makes the counter animate through its coroutine instead
      // of setting the value at once.
      lootGoldAmount.AddNum(finishResult.gotGold, countUpTime);
      lootGoldAmount.onAddNumAfter += (startNum, deltaNum, finalNum) => {
        AudioManager.StopLoopedSE();
        callback();
      };
    }

    public void RenderTreasureAnimation(System.Action callback) {
      // The callback fires only after every treasure cell has finished opening.
      treasuresController.onOpenTreasuresAfter += () => {
        callback();
      };
      // 全て表示した後に一つずつ開ける
      treasuresController.OpenTreasures();
    }

    /// <summary>
    /// Only the two counters are flagged; the treasure opening sequence is not affected.
    /// </summary>
    public void SkipAllAnimation() {
      lootExpAmount.IsRequestedToForward = true;
      lootGoldAmount.IsRequestedToForward = true;
    }
  }
}
