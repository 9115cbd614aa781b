/*
 * Shows an enemy's active gauge as a UI Slider fixed to the 0–1 range. Start empties it, SetValue
 * writes a rate directly, and the visibility calls toggle the slider's own GameObject.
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
    public class EnemyMonsterActiveGaugeController : SelririxMonoBehaviour
    {
        public Slider slider;

        // Use this for initialization
        public void Start()
        {
            slider.value = 0.0f;
            slider.minValue = 0.0f;
            slider.maxValue = 1.0f;
        }

        /// <summary>
        /// Once Start has set the range, the Slider clamps rates outside 0–1.
        /// </summary>
        public void SetValue(float rate)
        {
            slider.value = rate;
        }

        /// <summary>
        /// Only the slider's GameObject is toggled, so this component stays active while the gauge
        /// is hidden.
        /// </summary>
        public void SetVisible()
        {
            slider.gameObject.SetActive(true);
        }

        public void SetInvisible()
        {
            slider.gameObject.SetActive(false);
        }

    }
}
