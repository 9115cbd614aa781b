/*
 * Applies a frame rate of 30 and caps the screen height at 720 pixels, with settings held per
 * scene.
 */
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
    public class ApplicationConfigManager : SceneSelririxMonoBehaviour<ApplicationConfigManager>
    {
        private const int DEFAULT_FRAME_RATE = 30;

        private const int DEFAULT_RESOLUTION = 720;

        private int targetFrameRate = DEFAULT_FRAME_RATE;

        private int targetResolution = DEFAULT_RESOLUTION;

        public void ApplyFrameRate()
        {
            Application.targetFrameRate = targetFrameRate;
        }

        /// <summary>
        /// Scales both sides by one factor capped at 1, which keeps the aspect ratio and never
        /// enlarges small screens. For example, a 2560x1440 screen gives 720/1440 = 0.5, so it
        /// becomes 1280x720.
        /// </summary>
        public void ApplyResolution()
        {
            float scale = Mathf.Min((float)targetResolution / (float)(Screen.height), 1.0f);
            Screen.SetResolution((int)(Screen.width * scale), (int)(Screen.height * scale), true);
        }
    }
}
