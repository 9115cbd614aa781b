/*
 * Shows battle messages by spawning an information window under this object and forwarding the
 * lines and display time to it. For a null or empty list it returns at once and creates no window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleInformationController : SelririxMonoBehaviour
    {
        public GameObject informationWindowPrefab;

        private void Start ()
        {

        }

        public IEnumerator Show (List<string> texts, float showSecond)
        {
            if (texts == null || texts.Count == 0) {
                yield break;
            }

            // A new window is created for each non-empty call, not reused.
            var informationController = 
                this.InstantiateAsChild (informationWindowPrefab).GetComponent<InformationWindowController> ();

            var i = informationController.Show (texts, showSecond);
            while (i.MoveNext ()) {
                yield return i.Current;
            }
        }
    }
}
