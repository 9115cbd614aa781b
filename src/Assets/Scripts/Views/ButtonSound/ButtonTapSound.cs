/*
 * Plays audioClip whenever the Button on the same object is clicked, with the listener wired in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Framework;

namespace Selririx.Moefan.Views.ButtonSound
{
    public class ButtonTapSound : SelririxMonoBehaviour
    {
        public AudioClip audioClip;
        private Button button;
        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            // Falls back to the common positive tap sound only when no clip was assigned before
            // Start; each instance keeps its own clip.
            if (audioClip == null)
            {
                this.audioClip = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.CommonPositiveTap);
            }
            this.button = base.GetComponent<Button>();
            this.button.onClick.AddListener(() =>
            {
                AudioManager.PlayForSE(this.audioClip);
            });
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
