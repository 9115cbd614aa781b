/*
 * Fills one skill-level row with a level number and a description. SetTextColorGray paints all
 * three texts gray when true and white otherwise, so a row can be switched back.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class SkillLevelInfoController : SelririxMonoBehaviour
    {
    	public Text levelLogo;
    	public Text levelValue;
    	public Text description;

    	public void SetLevel(int level)
    	{
    		levelValue.text = string.Format("{0}", level);
    	}

    	public void SetDescription(string description)
    	{
    		this.description.text = description;
    	}

    	public void SetTextColorGray(bool gray)
    	{
    		if (gray) {
    			levelLogo.color = Color.gray;
    			levelValue.color = Color.gray;
    			description.color = Color.gray;
    		} else {
    			levelLogo.color = Color.white;
    			levelValue.color = Color.white;
    			description.color = Color.white;
    		}
    	}
    }
}
