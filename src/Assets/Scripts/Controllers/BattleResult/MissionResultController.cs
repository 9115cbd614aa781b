/*
 * Fills one mission result row from a QuestMission. Initialize stores the mission and writes its
 * name. It shows the reward count only when there is more than one item, and it picks the reward
 * icon by item kind. The initialized flag is set only after both steps finish.
 */
using UnityEngine;
using Selririx;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.BattleResult {
  public class MissionResultController : SelririxMonoBehaviour {
    // 報酬アイコン： 金
    public Sprite goldSprite;
    // 報酬アイコン： ダイヤ
    public Sprite stoneSprite;
    // 報酬アイコン： モンスターガチャチケット
    public Sprite gachaTicketSprite;
    // 報酬アイコン： スペシャル探索ポイント
    public Sprite gachaPointSprite;
    public Sprite questPointSprite;
    // 報酬アイコン： エリアマスターキー
    public Sprite areaKeySprite;

    // 報酬スプライト
    public UnityEngine.UI.Image iconImage;
    // 報酬数
    public UnityEngine.UI.Text countText;
    // 報酬名
    public UnityEngine.UI.Text nameText;
    public GameObject countPanelObject;

    QuestMission mission;
    bool initialized = false;

    public void Initialize(QuestMission mission) {
      this.mission = mission;
      InitializeMission();
      InitializeMissionReward();
      this.initialized = true;
    }

    private void InitializeMission() {
      this.nameText.text = mission.name;
    }

    private void InitializeMissionReward() {
      long itemCount = this.mission.reward.itemCount;
      // The count panel appears only for two or more items. A count of 1, 0 or less hides it, so
      // the row shows the icon alone.
      if (itemCount >= 2) {
        this.countPanelObject.SetActive(true);
        this.countText.text = string.Format("{0}", itemCount);
      } else {
        this.countPanelObject.SetActive(false);
      }
      this.InitializeMissionRewardIcon();
    }

    private void InitializeMissionRewardIcon() {
      // The override is cleared first, so a reused row never keeps the previous reward's icon. An
      // unknown kind also leaves it cleared.
      this.iconImage.overrideSprite = null;
      switch (this.mission.reward.ItemKind) {
      case Item.Kind.Gold: {
        this.iconImage.overrideSprite = this.goldSprite;
        break;
      }
      case Item.Kind.Stone: {
        this.iconImage.overrideSprite = this.stoneSprite;
        break;
      }
      case Item.Kind.GachaTicket: {
        this.iconImage.overrideSprite = this.gachaTicketSprite;
        break;
      }
      case Item.Kind.GachaPoint: {
        this.iconImage.overrideSprite = this.gachaPointSprite;
        break;
      }
      case Item.Kind.QuestPoint: {
        this.iconImage.overrideSprite = this.questPointSprite;
        break;
      }
      // Monster rewards have no fixed sprite; their icon is loaded by the reward's itemId.
      case Item.Kind.Monster: {
        this.iconImage.overrideSprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(this.mission.reward.itemId);
        break;
      }
      case Item.Kind.AreaKey: {
        this.iconImage.overrideSprite = this.areaKeySprite;
        break;
      }
      // Any other item kind throws here, so Initialize fails before initialized is set to true.
      default: throw new System.InvalidOperationException();
      }
    }

    public void Render() {
    }
  }
}
