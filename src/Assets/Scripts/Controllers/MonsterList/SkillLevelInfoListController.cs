/*
 * Builds a list of skill-level rows: each SetSkillLevelInfo call adds one filled prefab instance
 * as a child, and Reset destroys every child.
 */
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Controllers.MonsterList
{
    public class SkillLevelInfoListController : SelririxMonoBehaviour
    {
    	public GameObject skillLevelInfoPrefab;

    	public void SetSkillLevelInfo(int level, string description, bool gray)
    	{
    		var instance = InstantiateAsChild (skillLevelInfoPrefab);
    		var info = instance.GetComponent<SkillLevelInfoController>();
    		info.SetLevel(level);
    		info.SetDescription(description);
    		info.SetTextColorGray(gray);
    	}

    	public void Reset()
    	{
    		foreach (Transform child in transform) {
    			// Destroy takes effect at the end of the frame, so the children stay under
    			// transform until then.
    			Destroy(child.gameObject);
    		}
    	}
    }
}
