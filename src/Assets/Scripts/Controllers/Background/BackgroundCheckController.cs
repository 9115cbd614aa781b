/*
 * Previews area backgrounds by stepping an id from 0 to 9 and switching between normal and boss
 * mode. Every change calls Set, which clears backgroundObject's children and instantiates the
 * prefab QuestResourceManager returns for the current id and mode.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;

namespace Selririx.Moefan.Controllers.Background
{
  public class BackgroundCheckController : SelririxMonoBehaviour
  {
    
    public GameObject backgroundObject;

    long backgroundId = 0;

    string mode = "normal";

    void Start()
    {
      this.Set();
    }

    public void OnChangeMode()
    {
      if (this.mode == "normal") 
        this.mode = "boss";
      else
        this.mode = "normal";
      this.Set();
    }

    public void Next()
    {
      this.backgroundId++;
      // Wraps in both directions: Next from 9 gives 0, and Prev from 0 gives 9.
      if (this.backgroundId > 9) this.backgroundId = 0;
      this.Set();
    }

    public void Prev()
    {
      this.backgroundId--;
      if (this.backgroundId < 0) this.backgroundId = 9;
      this.Set();
    }

    void Set()
    {
      // boss mode
      if (this.backgroundId == 0 && this.mode == "boss") {
        Debug.Log("本魔界はboss用ないでー. normal出すでー.");
        // Id 0 has no boss variant, so the mode itself is reset to normal. Switching mode while on
        // id 0 therefore stays on normal.
        this.mode = "normal";
      }

      // delete
      foreach (Transform n in this.backgroundObject.transform)
        Destroy(n.gameObject);

      // get
      var prefab = QuestResourceManager.Instance.ReadAreaBackground(this.backgroundId, this.mode);

      // instance
      var instance = Instantiate(prefab);
      instance.transform.SetParent(this.backgroundObject.transform, false);
    }
  }

}
