/*
 * Button handler that loads the Home scene through the shared SceneManager instance; it holds no
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Common {
    public class ReturnButtonController : SelririxMonoBehaviour {
        /* method */

        public void ReturnHomeScene() {
            SceneManager.Instance.Load(SceneNames.Home);
        }
    }
}
