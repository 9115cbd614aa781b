/*
 * Plays the common negative tap sound when the Button on the same object is clicked, with the
 * listener wired in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Framework;

namespace Selririx.Moefan.Views.ButtonSound
{
    public class NegativeButtonSound : SelririxMonoBehaviour
    {
        private Button button;
        /// <summary>
        /// Static, so one clip is shared by every instance of this class: the first Start to run
        /// loads it and later instances reuse it.
        /// </summary>
        private static AudioClip audioClip;

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            if (audioClip == null)
            {
                audioClip = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.CommonNegativeTap);
            }
            this.button = base.GetComponent<Button>();
            this.button.onClick.AddListener(() =>
            {
                AudioManager.PlayForSE(audioClip);
            });
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
