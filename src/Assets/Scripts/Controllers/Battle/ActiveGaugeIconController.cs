/*
 * Drives one icon on the battle's active gauge: a text label and three effect objects switched on
 * and off. Initalize writes a label only for enemy monsters. The speed-up and speed-down effects
 * never end up active together through these methods.
 */
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
    public class ActiveGaugeIconController : SelririxMonoBehaviour
    {
        public Text text;
        public GameObject speedUpEffect;
        public GameObject speedDownEffect;
        public GameObject warnEffect;

        /// <summary>
        /// For a monster that is not an EnemyBattleMonster, the text is left unchanged.
        /// </summary>
        public void Initalize(BattleMonster monster)
        {
            if (monster is EnemyBattleMonster)
            {
                this.text.text = (monster as EnemyBattleMonster).enemyIndex;
            }
        }

        /// <summary>
        /// Enabling speed-up first hides speed-down; disabling only hides speed-up and leaves
        /// speed-down as it is. ChangeSpeedDownEffect mirrors this.
        /// </summary>
        public void ChangeSpeedUpEffect(bool enable)
        {
            if (enable)
            {
                this.speedDownEffect.SetActive(false);
            }

            this.speedUpEffect.SetActive(enable);
        }

        public void ChangeSpeedDownEffect(bool enable)
        {
            if (enable)
            {
                this.speedUpEffect.SetActive(false);
            }

            this.speedDownEffect.SetActive(enable);
        }

        public void ChangeWarnEffect(bool enable)
        {
            if (enable)
            {
                this.warnEffect.SetActive(false);
            }

            this.warnEffect.SetActive(enable);
        }

    }
}
