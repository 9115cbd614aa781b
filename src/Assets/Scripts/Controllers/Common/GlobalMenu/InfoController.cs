/*
 * Shows and hides an info panel: each click flips the toggle, sets the panel's active state to
 * match, and writes a fixed message into the panel's first child Text, which Awake caches.
 */
using UnityEngine;
using Selririx.Framework;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu {
  public class InfoController : Selririx.Framework.SelririxMonoBehaviour {
    public GameObject panel;
    Text text;

    bool toggle = false;
  
    void Awake(){
      text = panel.GetComponentInChildren<Text> ();
    }

    void Start () {
      toggle = false;
      panel.SetActive (toggle);
    }

    void Update () {
    }

    public void OnInfoClick(){
      bool var = true;

      toggle ^= var;

      this.panel.SetActive (toggle);

      text.text = "新しいお知らせが表示されるよ！";
    }
  }
}
