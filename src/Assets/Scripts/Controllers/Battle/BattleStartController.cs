/*
 * Plays the battle-start effect: it spawns the prefab, waits showAnimationSecond, and destroys the
 * effect.
 */
using UnityEngine;
using System.Collections;
using Selririx.Moefan.Managers;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleStartController : SelririxMonoBehaviour
    {
        public GameObject battleStartFxPrefab;
        public float showAnimationSecond = 5;

        public IEnumerator Show() {
            var fxPrefab = Instantiate(battleStartFxPrefab);

            yield return new WaitForSeconds(showAnimationSecond);

            Destroy(fxPrefab);
        }
    }
}
