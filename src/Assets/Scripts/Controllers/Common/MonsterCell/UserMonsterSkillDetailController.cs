/*
 * Shows a skill icon above a hidden detail panel that holds the skill's name and description;
 * OnLongTap reveals the panel and OnTapExit hides it again.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
	public class UserMonsterSkillDetailController : SelririxMonoBehaviour
	{
		
		public Image skillIconImage;
		public GameObject detailObject;
		public Text detailName;
		public Text detailDescription;

		public void Initialize(UserSkill userSkill, bool isLeaderSkill = false)
		{
			skillIconImage.overrideSprite = SceneSelririxMonoBehaviour<Selririx.Moefan.Managers.BattleResourceManager>.Instance.LoadSkillIcon(userSkill,false);

			detailObject.SetActive (false);
			detailName.text = userSkill.name;
			// Leader skills show only the description; other skills add a second line with the
			// recast turn count.
			if(isLeaderSkill)
			{
				detailDescription.text = StringExtensions.Formats("{0}", userSkill.description);
			}else
			{
				detailDescription.text = StringExtensions.Formats("{0}\n(再使用可能まで{1}ターン)", userSkill.description, userSkill.recast);
			}
		}

		public void OnLongTap()
		{
			detailObject.SetActive(true);
		}

		public void OnTapExit()
		{
			detailObject.SetActive(false);
		}
		
	}
}
