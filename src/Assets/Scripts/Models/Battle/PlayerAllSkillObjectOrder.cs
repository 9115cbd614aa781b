/*
 * Records where each battle-screen UI object sits in its parent's child order at the moment of
 * construction. The constructor takes the player team background, the player information panel,
 * the player monster controllers, the enemy team controller and the skill-selecting blackboard
 * image. It reads each one's sibling index once. The values are exposed as read-only properties so
 * other code can compare against, or return to, the order that held before any reordering for
 * skill targeting. Nothing here changes the order itself. A null argument throws as soon as its
 * transform is read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle
{
  /*
   スキルターゲティングの際の各オブジェクトのオーダー情報格納
   */
  public class PlayerAllSkillObjectOrder
  {
    private Image playerTeamBackgroundImage;
    private PlayerInformationsController playerInformationsController;
    private List<PlayerMonsterController> playerMonsterControllers;
    private EnemyTeamController enemyTeamController;
    private Image playerSkillSelectingBlackboardImage;

    public PlayerAllSkillObjectOrder(Image playerTeamBackgroundImage, PlayerInformationsController playerInformationsController, List<PlayerMonsterController> playerMonsterControllers, EnemyTeamController enemyTeamController, Image playerSkillSelectingBlackboardImage)
    {

      this.playerTeamBackgroundImage = playerTeamBackgroundImage;
      this.playerInformationsController = playerInformationsController;
      this.playerMonsterControllers = playerMonsterControllers;
      this.enemyTeamController = enemyTeamController;
      this.playerSkillSelectingBlackboardImage = playerSkillSelectingBlackboardImage;

      // GetSiblingIndex is the position among children of the same parent; the stored values are
      // never refreshed after this point.
      playerTeamBackgroundImageOrderOriginal = playerTeamBackgroundImage.transform.GetSiblingIndex();
      playerInformationsControllerOrderOriginal = playerInformationsController.transform.GetSiblingIndex();
      // One stored index per controller, built by mapping each controller in the given list to its
      // sibling index.
      playerMonsterControllerOrderOriginals = playerMonsterControllers.Map(c => c.transform.GetSiblingIndex().Wrap());
      enemyTeamControllerOrderOriginal = enemyTeamController.transform.GetSiblingIndex();
      playerSkillSelectingBlackboardImageOrderOriginal = playerSkillSelectingBlackboardImage.transform.GetSiblingIndex();
    }

    /// <summary>
    /// Only the constructor assigns these, through the private setters.
    /// </summary>
    public int playerTeamBackgroundImageOrderOriginal { get; private set; }
    public int playerInformationsControllerOrderOriginal { get; private set; }
    public List<int> playerMonsterControllerOrderOriginals { get; private set; }
    public int enemyTeamControllerOrderOriginal { get; private set; }
    public int playerSkillSelectingBlackboardImageOrderOriginal { get; private set; }
  }
}
