/*
 * Keeps one shared life pool for the whole player team instead of per-monster life. The
 * constructor subscribes to every member's damage, recovery and extra-status events, so hits and
 * heals on any member change the pool. Leader-skill corrections are applied to each member through
 * the same hook. The pool's maximum is the sum of each member's corrected max life and is
 * recomputed on construction and on continue. Extra statuses are handled at team level: they are
 * merged, applied and removed across the living members, and the team reports the affected members
 * back to the caller.
 */
using System.Collections.Generic;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Battle.Ability;
using System;
using Selririx.Moefan.Models.Entities;
using UniLinq;
using Selririx.Moefan.Utils.Extensions;

/// <summary>
/// Holds the sprites and colors that describe one monster for the skill display; every value is set
/// once in the constructor.
/// </summary>
public class PlayerSkillCurrentMonster
{
  public PlayerSkillCurrentMonster(UnityEngine.Sprite mugShot, UnityEngine.Sprite elementIcon, List<UnityEngine.Sprite> skillIndicatorLampSprites, List<UnityEngine.Color> skillIndicatorLampColors)
  {
    MugShot = mugShot;
    ElementIcon = elementIcon;
    SkillIndicatorLampSprites = skillIndicatorLampSprites;
    SkillIndicatorLampColors = skillIndicatorLampColors;
  }

  public UnityEngine.Sprite MugShot { get; private set; }
  public UnityEngine.Sprite ElementIcon { get; private set; }
  public List<UnityEngine.Sprite> SkillIndicatorLampSprites { get; private set; }
  public List<UnityEngine.Color> SkillIndicatorLampColors { get; private set; }
}

namespace Selririx.Moefan.Models.Battle
{
  public class PlayerMonsterTeam : MonsterTeamBase<PlayerBattleMonster>
  {
    public event Action<long> onChangeLifePoint = i => { };

    PlayerBattleMonster leader;
    Option<UserSkill> leaderSkill;

    EncryptLong lifePointTemp = new EncryptLong();
    EncryptLong maxLifePointTemp = new EncryptLong();

    public PlayerMonsterTeam(List<PlayerBattleMonster> monsters) : base(monsters)
    {
      // The first member is the leader, so an empty list throws here.
      leader = GetMonsters()[0];
      leaderSkill = leader.Param.LeaderSkill;
      GetMonsters().ForEach(m =>
      {
        // Events are wired before ResetLifePoint below, because that call goes through each
        // member's ApplyExtraStatus and needs the leader-skill hook in place to count leader-skill
        // life bonuses.
        m.onApplyExtraStatus += onMonsterApplyExtraStatus;
        m.onReceiveDamage += ReceiveDamage;
        m.onReceiveRecover += ReceiveRecover;
        m.SetPlayerMonsterTeam(this);
      });
      ResetLifePoint();
    }

    public long LifePoint
    {
      get
      {
        return lifePointTemp.Value;
      }
      set
      {
        lifePointTemp.Value = value;
      }
    }

    public long MaxLifePoint
    {
      get
      {
        return maxLifePointTemp.Value;
      }
      set
      {
        maxLifePointTemp.Value = value;
      }
    }

    /// <summary>
    /// Sets both current and max pool to the sum of each member's max life after that member's
    /// corrections. Example: corrected maxima of 1000 and 1500 give LifePoint = MaxLifePoint =
    /// 2500.
    /// </summary>
    private void ResetLifePoint()
    {
      LifePoint = 0;
      GetMonsters().ForEach(m =>
      {
        MonsterParameterCorrection pc = m.ApplyExtraStatus();
        BattleMonsterParameter p = pc.Apply(m.GetParameter());
        LifePoint += p.MaxLifePoint;
      });
      MaxLifePoint = LifePoint;
    }

    /// <summary>
    /// Gives the union of every member's enabled statuses in the order first seen; a status shared
    /// by several members appears once, with sameness decided by ==.
    /// </summary>
    public override List<ExistentExtraStatus> GetEnableExtraStatus()
    {
      List<ExistentExtraStatus> l = new List<ExistentExtraStatus>();
      foreach (PlayerBattleMonster m in GetMonsters())
      {
        List<ExistentExtraStatus> es = m.GetEnableExtraStatus();
        foreach (var s in es)
        {
          if (l.Exists(e => e == s) == false)
          {
            l.Add(s);
          }
        }
      }
      return l;
    }

    /// <summary>
    /// Builds a fresh parameter: defense is 0, life comes from the team pool, and resists are the
    /// concatenation of every member's resists, living or not.
    /// </summary>
    public override BattleMonsterParameter GetParameter()
    {

      BattleMonsterParameter parameter = new BattleMonsterParameter();
      parameter.DefensePoint = 0;
      parameter.LifePoint = LifePoint;
      parameter.MaxLifePoint = MaxLifePoint;
      GetMonsters().ForEach(m =>
      {
        BattleMonsterParameter p = m.GetParameter();
        parameter.Resist.AddRange(p.Resist);
      });
      return parameter;
    }


    public override bool IsAlive()
    {
      // どうやらチームごとに考えるみたい
      return LifePoint > 0;
    }



    /// <summary>
    /// Goes through Mathf's float overload before being cast back to long. Example: pool 300,
    /// damage 500 gives max(-200, 0) = 0. The change event fires even when the value did not move.
    /// </summary>
    public override void ReceiveDamage(BattleObject target, int damage)
    {
      LifePoint = (long)UnityEngine.Mathf.Max(LifePoint - damage, 0);
      onChangeLifePoint(LifePoint);

    }

    public override RecoverResult ReceiveRecover(BattleObject target, RecoverPower recoverPower)
    {
      // プレイヤーモンスターチームの全員を一気にRaycastするのでない限り、これはチーム(BattleObject)宛に飛んでくる
      int power = 0;
      // Every entry of the recover power is summed into one heal for the team.
      foreach (var p in recoverPower.GetRecoverPower())
      {
        power += p;
      }
      // Example: pool 2400 of 2500 with powers 100 and 250 sums to 350, and 2750 is clamped to
      // 2500. The result still reports the full 350 and lists every member.
      LifePoint = (long)UnityEngine.Mathf.Min(LifePoint + power, MaxLifePoint);
      onChangeLifePoint(LifePoint);
      return new RecoverResult(power, GetMonsters().Select(e => (BattleMonster)e).ToList());
    }

    public override List<ExtraStatusAcceptable> Accept(ExistentExtraStatus extraStatus)
    {
      List<ExtraStatusAcceptable> l = new List<ExtraStatusAcceptable>();
      List<ExistentExtraStatus> es = GetEnableExtraStatus();
      Option<ExistentExtraStatus> o = es.FindOption<ExistentExtraStatus>(s => extraStatus.ExtraStatus.IsDuplicate(s.ExtraStatus));
      // A matching status that is already active and not resisted only has its duration raised to
      // the larger count. Example: existing 2, incoming 3 becomes 3; incoming 1 leaves 2. The
      // empty list tells the caller no member newly took it.
      if (o.IsDefined() && !CanResist(extraStatus))
      {
        int count = o.Get().EffectCount;
        if (extraStatus.EffectCount > count)
        {
          o.Get().EffectCount = extraStatus.EffectCount;
        }
        return new List<ExtraStatusAcceptable>(); // 登録済み空リスト
      }
      // In any other case the status goes to each living member, and the returned list names those
      // members.
      foreach (PlayerBattleMonster m in GetMonsters())
      {
        if (m.IsAlive())
        {
          m.Accept(extraStatus);
          l.Add(m);
        }
      }
      return l;
    }

    public override List<ExtraStatusAcceptable> Dispel(ExistentExtraStatus extraStatus)
    {
      List<ExtraStatusAcceptable> l = new List<ExtraStatusAcceptable>();
      foreach (PlayerBattleMonster m in GetMonsters())
      {
        if (m.IsAlive())
        {
          m.Dispel(extraStatus);
          l.Add(m);
        }
      }
      return l;
    }

    /// <summary>
    /// Matches the exact runtime type only, so subclasses of t are not removed. The returned list
    /// keeps one status per IsDuplicate group, first seen.
    /// </summary>
    public override List<ExistentExtraStatus> DispelByType(Type t)
    {
      List<ExistentExtraStatus> l = new List<ExistentExtraStatus>();
      foreach (PlayerBattleMonster m in GetMonsters())
      {
        if (m.IsAlive())
        {
          List<ExistentExtraStatus> es = m.GetEnableExtraStatus().Filter(e => e.ExtraStatus.GetType() == t);
          foreach (var ex in es)
          {
            m.Dispel(ex);
            bool exist = l.Exists(s => s.ExtraStatus.IsDuplicate(ex.ExtraStatus));
            if (!exist)
            {
              l.Add(ex);
            }
          }
        }
      }
      return l;
    }



    /// <summary>
    /// The hook each member calls from ApplyExtraStatus; it starts from an empty correction and
    /// adds only leader-skill effects.
    /// </summary>
    private MonsterParameterCorrection onMonsterApplyExtraStatus(PlayerBattleMonster monster)
    {
      MonsterParameterCorrection parameter = new MonsterParameterCorrection();
      parameter = ApplyLeaderSkill(parameter, monster, leaderSkill);
      return parameter;
    }

    /// <summary>
    /// Does nothing unless a leader skill exists and is unlocked. Each skill parameter with no
    /// condition, or one that holds for this team and the given monster, is turned into an ability
    /// command. Only added-extra-status commands count, and their status folds into the running
    /// correction.
    /// </summary>
    private MonsterParameterCorrection ApplyLeaderSkill(MonsterParameterCorrection b, PlayerBattleMonster monster, Option<UserSkill> leaderSkill)
    {
      leaderSkill.Filter(l => l.IsUnlocked()).Each(l =>
      {
        l.skillParameters.ForEach(sp =>
        {
          // BattleMonsterなスキル所持者を見れないのでこんな形になった
          if (sp.skillWorkCondition == null || sp.skillWorkCondition.IsWork(this, monster))
          {
            AbilityCommand abilityCommand = AbilityCommandCreator.Create(sp.GetAbility());
            if (abilityCommand is AddedExtraStatusAbiliityCommand)
            {
              AddedExtraStatusAbiliityCommand asac = (AddedExtraStatusAbiliityCommand)abilityCommand;
              ExtraStatus exStat = asac.GetExtraStatus(AbilityParameters.CreateFromSkillParameter(this, sp, this)); // 本来はlとmの関係を示すものだが、リーダースキルの場合特に必要ないのでこでは省略している
              b = exStat.Apply(b);
            }
          }
        });
      });
      return b;
    }

    /// <summary>
    /// Adds the power of each ChainTimeUp entry of an unlocked leader skill whose condition holds;
    /// the condition is checked with no monster. With no such entry the default Rate is returned.
    /// </summary>
    public Rate GetChainTimeBonus()
    {
      Rate chainTimeBonus = new Rate();
      leaderSkill.Filter(l => l.IsUnlocked()).Each(l =>
      {
        l.skillParameters.ForEach(sp =>
        {
          if (sp.skillWorkCondition == null || sp.skillWorkCondition.IsWork(this, null))
          {
            SkillParameter.Ability a = sp.GetAbility();
            if (a == SkillParameter.Ability.ChainTimeUp)
            {
              chainTimeBonus += new Rate(sp.power);
            }
          }
        });
      });
      return chainTimeBonus;
    }

    /// <summary>
    /// Refills the pool to the recomputed maximum and sets every skill of every member to zero
    /// recast.
    /// </summary>
    public void OnContinue()
    {
      ResetLifePoint();
      monsters.ForEach(m =>
      {
        m.Skills.ForEach(s =>
        {
          s.SetRecastZero();
        });
      });
    }


    public BattleMonster GetAnyMonster()
    {
      List<PlayerBattleMonster> l = GetMonsters();
      // The int overload of Random.Range excludes the upper bound, so any index from 0 to Count-1
      // can be picked; an empty team throws.
      return l[UnityEngine.Random.Range(0, l.Count)];
    }

    public override Option<BattleObject> GetTeam()
    {
      // A team has no team above it.
      return new None<BattleObject>();
    }

    public void OnAbandon()
    {
      // Makes IsAlive false without firing onChangeLifePoint.
      LifePoint = 0;
    }



  }
}
