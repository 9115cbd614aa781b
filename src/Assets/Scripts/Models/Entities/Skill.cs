/*
 * Skill master data: text, icon pattern, chain flag, voice id, up to three parameters, a group id
 * and the per-level table that UserSkill reads.
 */
namespace Selririx.Moefan.Models.Entities {
  using System.Collections.Generic;
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class Skill {
    public long id;
    public string name;
    public string description;
    public string iconPattern;

    public bool isChainInitiation;
    public string voiceId;

    public SkillParameter skillParameter1;
    public SkillParameter skillParameter2;
    public SkillParameter skillParameter3;

    public long groupId;

    public List<SkillLevel> levels;
  }
}
