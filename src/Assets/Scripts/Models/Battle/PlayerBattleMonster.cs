/*
 * A player-side battle monster that hands damage, recovery and leader-skill corrections to whoever
 * subscribes to its events, which is normally its PlayerMonsterTeam. ApplyExtraStatus first asks
 * the team hook for a starting correction. It then folds in each status the monster has enabled.
 * The team's constructor wires these events and calls SetPlayerMonsterTeam, so a monster outside a
 * team has no recover handler and no team to report.
 */
using System;

using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

using UnityEngine;


namespace Selririx.Moefan.Models.Battle
{
  public class PlayerBattleMonster : BattleMonster
  {
    /// <summary>
    /// Starts with a no-op handler so ReceiveDamage can invoke it with no subscriber.
    /// </summary>
    public event Action<BattleObject, int> onReceiveDamage = (a, b) => { };
    /// <summary>
    /// Has no default handler, so ReceiveRecover needs at least one subscriber before it runs.
    /// </summary>
    public event Func<BattleObject, RecoverPower, RecoverResult> onReceiveRecover;
    public event Func<PlayerBattleMonster, MonsterParameterCorrection> onApplyExtraStatus;

    PlayerMonsterTeam playerMonsterTeam;

    public PlayerBattleMonster(WrappedUserMonster param) : base(param)
    {

    }

    /// <summary>
    /// When the hook is set, its result replaces the empty starting correction; with several
    /// subscribers on a Func event, only the last one's return value is kept. Each enabled extra
    /// status then wraps the running correction in turn.
    /// </summary>
    public override MonsterParameterCorrection ApplyExtraStatus()
    {
      MonsterParameterCorrection parameter = new MonsterParameterCorrection();
      if (onApplyExtraStatus != null)
      {
        parameter = onApplyExtraStatus.Invoke(this);
      }
      foreach (ExistentExtraStatus s in GetEnableExtraStatus())
      {
        parameter = s.ExtraStatus.Apply(parameter);
      }
      return parameter;
    }

    public override bool IsPlayer()
    {
      return true;
    }

    public override bool IsEnemy()
    {
      return false;
    }

    /// <summary>
    /// A monster that cannot act still returns an action, an empty one, so the after-action step
    /// OnAttackAfter still runs.
    /// </summary>
    public override BattleMonsterAction Action()
    {
      if (CanAction())
      {
        return base.Action();
      }
      else
      {
        BattleMonsterAction action = BattleMonsterAction.Create();
        action.AddOnActionAfter(OnAttackAfter);
        return action;
      }
    }

    public override BattleMonsterParameter GetParameter()
    {
      return base.GetParameter();
    }

    public override void ReceiveDamage(BattleObject target, int damage)
    {
      // Damage is not applied to this monster; it is passed straight to the damage subscribers,
      // which for a team member is the shared team pool.
      onReceiveDamage(target, damage);
    }

    public override RecoverResult ReceiveRecover(BattleObject target, RecoverPower recoverPower)
    {
      return onReceiveRecover(target, recoverPower);
    }

    public void SetPlayerMonsterTeam(PlayerMonsterTeam playerMonsterTeam)
    {
      this.playerMonsterTeam = playerMonsterTeam;
    }

    /// <summary>
    /// Returns the team set by SetPlayerMonsterTeam.
    /// </summary>
    public override Option<BattleObject> GetTeam()
    {

      return new Some<BattleObject>(playerMonsterTeam);
    }
  }

}
