/*
 * Shows each message in turn for effectSecond, then hides the text, squashes the window vertically
 * and destroys it. For example, three texts with effectSecond 2 give 6 s of text and a 0.5 s
 * shrink.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Selririx.Moefan.Models.Battle;

using Selririx.Logging;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
    public class InformationWindowController : SelririxMonoBehaviour {
        public Text informationMessage;

        public IEnumerator Show( List<string> texts, float effectSecond ) {

            foreach( string t in texts ){
                informationMessage.text = t;
                yield return new WaitForSeconds( effectSecond );
            }
            
			informationMessage.enabled = false;

            // iTween calls OnAfter by name when the scale finishes, so renaming that method
            // silently stops the window being destroyed.
            iTween.ScaleTo (gameObject,iTween.Hash ("oncomplete","OnAfter","y",0,"time", effectSecond/4));
        }
        void OnAfter () {
            Destroy(gameObject);
        }
    }
}
