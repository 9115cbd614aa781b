/*
 * A component on the Selririx base whose Initialize hook takes a battle monster but keeps no state
 * from it.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views;


namespace Selririx.Moefan.Controllers.Battle

{
    public class EnemyMonsterAbilityPointController : SelririxMonoBehaviour
    {
        public void Initialize(BattleMonster monster)
        {
            
        }

    }
}
