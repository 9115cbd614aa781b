/*
 * Shows the game-over logo. AppearLogo activates the window, spawns the effect prefab and waits
 * fxSecond. DisppearLogo hides the window and destroys the effect.
 */
using UnityEngine;
using System.Collections;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleGameOverWindowController : SelririxMonoBehaviour
    {
        public GameObject gameOverFxPrefab;
        public float fxSecond;
        private GameObject gameOverFxObject;
        /// <summary>
        /// Reset by AppearLogo, so only the first click after each appearance raises onMouseDown.
        /// </summary>
        private bool called;

        /// <summary>
        /// Starts as an empty delegate so raising it with no subscribers does not throw.
        /// </summary>
        public event System.Action onMouseDown = () => {};

        private void Start()
        {
        }

        public IEnumerator AppearLogo()
        {
            this.gameObject.SetActive(true);
            called = false;

            gameOverFxObject = Instantiate(gameOverFxPrefab);

            yield return new WaitForSeconds(fxSecond);
        }

        public IEnumerator DisppearLogo()
        {
            this.gameObject.SetActive(false);
            if (gameOverFxObject != null)
            {
                Destroy(gameOverFxObject);
            }
            yield return null;
        }

        public void OnMouseDown()
        {
            if (called)
            {
                return;
            }
            called = true;
            onMouseDown();
        }
    }
}
