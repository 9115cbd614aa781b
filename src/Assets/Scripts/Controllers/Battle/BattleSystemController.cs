/*
 * Hub for the in-battle system UI. Initialize must be called with the wave and treasure data
 * before OnGamePause, which reads both. Pausing blocks raycasts, opens the settings overlay filled
 * with wave progress and treasure counts, and raises onPauseListener. Closing the overlay reverses
 * this through OnGameResume. Abandoning from the overlay and toggling auto mode are forwarded to
 * this controller's own events.
 */
using System.Collections;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleSystemController : SelririxMonoBehaviour
    {
        public BattleSystemSettingsController battleSystemSettingsController;
        public BattleSystemGameSpeedController battleSystemGameSpeedController;
        public BattleSystemGameAutoController battleSystemGameAutoController;
        public GameObject raycastBlocker;
        public GameObject battleSystemSettingPrefab;
        private BattleWaveController battleWaveController;
        private BattleTreasureContainer battleTreasureContainer;
        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscribers does not
        /// throw.
        /// </summary>
        public event System.Action onAbandonListener = () => {};
        public event System.Action onPauseListener = () => {};
        public event System.Action onResumeListener = () => {};
        public event System.Action<bool> onAutoChangeListener = (b) =>{};

        /// <summary>
        /// The settings indicator starts off, and auto-mode changes from the child toggle are
        /// relayed outward through onAutoChangeListener.
        /// </summary>
        private void Start ()
        {
            this.battleSystemSettingsController.SwitchOff ();
            this.battleSystemGameAutoController.onAutoChangeListener += this.OnAutoChange;  
        }

        public void Initialize (BattleWaveController battleWaveController, BattleTreasureContainer battleTreasureContainer)
        {
            this.battleWaveController = battleWaveController;
            this.battleTreasureContainer = battleTreasureContainer;
        }

        /// <summary>
        /// The raycast blocker goes up before the overlay opens, so battle input stays blocked
        /// while settings are shown.
        /// </summary>
        public void OnGamePause ()
        {
            this.BlockRaycast ();
            this.battleSystemSettingsController.SwitchOn ();

            var currentWave = this.battleWaveController.CurrentWave;
            var maxWave = this.battleWaveController.MaxWave;
            var normalTreasureCount = this.battleTreasureContainer.GetNormalTreasureCount ();
            var rareTreasureCount = this.battleTreasureContainer.GetRareTreasureCount ();
            var superRareTreasureCount = this.battleTreasureContainer.GetSuperRareTreasureCount ();

            BattleSystemSettingOverlayController settingOverlayController = 
                GlobalMenuManager.Instance.OpenOverlay<BattleSystemSettingOverlayController>(
                    battleSystemSettingPrefab);
            // The counts are read when pausing, so the overlay shows a snapshot that does not
            // update while it is open.
            settingOverlayController.SetInfo (currentWave, maxWave,
                normalTreasureCount, rareTreasureCount, superRareTreasureCount);
            // Handlers are attached to the overlay instance opened by this call, so resume and
            // abandon follow only that overlay.
            settingOverlayController.onCloseListener += this.OnGameResume;
            settingOverlayController.onAbandonListener += this.OnAbandon;


            this.onPauseListener ();
        }
        
        private void OnAbandon ()
        {
            this.onAbandonListener ();
        }

        /// <summary>
        /// Undoes the first two steps of OnGamePause in the same order before telling listeners.
        /// </summary>
        private void OnGameResume ()
        {
            this.UnblockRaycast ();
            this.battleSystemSettingsController.SwitchOff ();

            this.onResumeListener ();
        }

        public void ResetSpeed ()
        {
            this.battleSystemGameSpeedController.ResetSpeed ();
        }

        public IEnumerator Appear ()
        {
            this.gameObject.SetActive (true);

            yield return null;
        }

        /// <summary>
        /// Hides the object immediately, unlike Disappear, which does the same inside a coroutine
        /// step.
        /// </summary>
        public void Disable ()
        {
            this.gameObject.SetActive (false);
        }

        public IEnumerator Disappear ()
        {
            this.gameObject.SetActive (false);

            yield return null;
        }

        /// <summary>
        /// The blocker object is only shown or hidden here; anything it stops depends on how it is
        /// set up in the scene.
        /// </summary>
        public void BlockRaycast()
        {
            this.raycastBlocker.SetActive(true);
        }

        public void UnblockRaycast ()
        {
            this.raycastBlocker.SetActive(false);
        }

        private void OnAutoChange (bool isAuto)
        {
            this.onAutoChangeListener (isAuto);
        }
    }
}
