/*
 * Plays the stage-clear effect: AppearLogo spawns the prefab, waits fxSecond and destroys it,
 * while DisappearLogo only waits for the end of the current frame.
 */
using UnityEngine;
using System.Collections;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleGameClearWindowController : SelririxMonoBehaviour
    {
        public GameObject stageClearFxPrefab;
        public float fxSecond;

        private void Start()
        {
        }

        public IEnumerator AppearLogo()
        {
            var fx = Instantiate(stageClearFxPrefab);

            yield return new WaitForSeconds(fxSecond);
            
            Destroy(fx);
        }

        public IEnumerator DisappearLogo()
        {
            yield return new WaitForEndOfFrame();
        }
    }
}
