/*
 * Collects rate adjustments to life, attack, cure power and speed, plus extra element resists, as
 * a value that can be built up and applied later. Extra statuses produce corrections by adding one
 * to another with +, and a finished correction is written into a battle parameter with Apply.
 * Keeping the correction separate from the parameter lets the same total be recomputed and applied
 * again.
 */
using System.Collections.Generic;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle
{
  // モンスターのパラメータを補正するという操作を抽象化する
  // 操作として抽象化しておくと再計算が楽になる
  public class MonsterParameterCorrection
  {
    public Rate lifePoint;
    public Rate attackPower;
    public Rate curePower;
    public Rate speed;
    public List<MonsterElementResist> resist;

    public MonsterParameterCorrection()
    {
      lifePoint = new Rate();
      attackPower = new Rate();
      curePower = new Rate();
      speed = new Rate();
      resist = new List<MonsterElementResist>();
    }

    /// <summary>
    /// Changes the given parameter in place and returns that same object. Max and current life go
    /// through the same life rate so both move together.
    /// </summary>
    public BattleMonsterParameter Apply(BattleMonsterParameter param)
    {
      param.MaxLifePoint = lifePoint.convert(param.MaxLifePoint);
      param.LifePoint = lifePoint.convert(param.LifePoint);
      param.AttackPoint = attackPower.convert(param.AttackPoint);
      param.CurePower = curePower.convert(param.CurePower);
      param.ActiveSpeed = speed.convert(param.ActiveSpeed);
      if (param.Resist != null)
      {
        param.Resist.AddRange(resist);
      }
      else
      {
        // With no existing list, the parameter takes this correction's own list object, so the two
        // share one list from here on.
        param.Resist = resist;
      }
      return param;
    }

    /// <summary>
    /// Builds a new correction and leaves both operands unchanged: each rate is combined with
    /// Rate's + operator, and the resist list holds a's entries followed by b's. Either operand
    /// being null throws when its fields are read.
    /// </summary>
    public static MonsterParameterCorrection operator +(MonsterParameterCorrection a, MonsterParameterCorrection b)
    {
      MonsterParameterCorrection c = new MonsterParameterCorrection();
      c.lifePoint = a.lifePoint + b.lifePoint;
      c.attackPower = a.attackPower + b.attackPower;
      c.curePower = a.curePower + b.curePower;
      c.speed = a.speed + b.speed;
      c.resist.AddRange(a.resist);
      c.resist.AddRange(b.resist);
      return c;
    }
  }
}
