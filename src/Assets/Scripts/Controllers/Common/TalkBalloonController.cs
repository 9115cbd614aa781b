/*
 * Shows a talk balloon with an optional speaker name and a sequence of text pages, fading the
 * panel in when it is hidden and out when it closes. DisplayOn stores the pages, index and
 * callback in shared fields, then shows the first page either at once, when the balloon is already
 * visible, or after the text fade-in tween completes. While a talk is being read, a read-button
 * click advances one page, and reading past the last page ends reading and fires the callback.
 * With autoClose, a WaitSpeaking coroutine fades the balloon out after the display time and any
 * playing voice, then ends reading the same way.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common{

    public class TalkBalloonController : SelririxMonoBehaviour{

        /* Window animation.
         */
        public BasicTweenPlayer panelAnimationPlayer;
        public BasicTweenPlayer namePanelAnimationPlayer;
        public BasicTweenPlayer nameAnimationPlayer;
        public BasicTweenPlayer textAnimationPlayer;

        /* Display characters.
         */
        public Text tellerName;
        public Text talk;
        public Button readButton;

        /* Set True to automatically close !
         */
        public bool autoClose = true;

        /* Read seconds.
         */
        public float displaySeconds = 3f;

        /* Coroutine using.
         */
        private bool display = false;
        /// <summary>
        /// Pages of the current talk, shown one per ReadText call in order; index is the next page
        /// to show, so index equal to talks.Length means the next read finishes the talk.
        /// </summary>
        private string[] talks;
        private int index;
        private System.Action callback;
        /// <summary>
        /// True from the start of a talk until ReadFinish; ReadText and ReadFinish do nothing while
        /// it is false.
        /// </summary>
        private bool reading = false;
        /// <summary>
        /// Polling step WaitSpeaking uses after displaySeconds, for as long as a voice is still
        /// playing.
        /// </summary>
        private float displayAddSeconds = 1f;

        /* Default panel rotation.
         */
        private Quaternion defaultPanelRotation;

        private void Awake(){
            // Captured before any flip so FlipPanelHorizontally can always restore the unflipped
            // rotation.
            defaultPanelRotation = panelAnimationPlayer.transform.rotation;
        }

        private void Start(){

            if(readButton != null){
                // Each click runs the same path as advancing the current talk by one page.
                readButton.onClick.AddListener (
                    () => { OnClickedRead (); }
                );
            }

        }
        private void Update(){

        }

        /*
         * Clicked read.
         */
        private void OnClickedRead(){
            // The tap sound plays only while a talk is being read; clicks on a finished or closed
            // balloon stay silent, and ReadText ignores them.
            if(reading){
                AudioManager.PlayForSE(SEKey.CommonMessageWindowTap);
            }
            ReadText ();
        }

        /*
         * Read text.
         */
        private void ReadText(){

            lock (talk) {

                if (!reading) {
                    return;
                }

                // Example with two pages: DisplayOn shows page 0 and index becomes 1, the first
                // click shows page 1 and index becomes 2, and the second click calls ReadFinish.
                if (index < talks.Length) {
                    talk.text = talks [index];
                    index++;
                } else {
                    ReadFinish ();
                }
                
            }
            
        }

        /*
         * Finish read.
         */
        private void ReadFinish(){
            if(!reading){
                return;
            }
            // Cleared before the callback runs, so a second path into ReadFinish, such as the
            // auto-close after the reader already clicked through every page, returns early and
            // the callback fires once.
            reading = false;
            if(callback != null){
                callback ();
            }
        }

        /* Talk alignment.
         */
        public void SetTalkAlignment(TextAnchor textAnchor){
            lock(talk){
                talk.alignment = textAnchor;
            }
        }

        /* Display on.
         */
        public void DisplayOn(string name, string text, System.Action callback = null){
            // Wraps a single text as a one-page talk.
            DisplayOn (name, new string[]{ text }, callback);
        }
        public void DisplayOn(string name, string[] text, System.Action callback = null){

            lock(talk){

                /* Forced stop !
                 */
                if(autoClose){
                    // Cancels an earlier talk's WaitSpeaking so its timer cannot close the balloon
                    // over this new talk.
                    StopAllCoroutines();
                }

                // Setup run either immediately or when the fade-in finishes; it replaces the
                // previous talk's pages, index and callback.
                System.Action coroutine = () => {

                    /* Turn on if this Object is disabling.
                     */
                    display = true;

                    /* Set current talk.
                     */
                    talks = text;

                    /* Initialize read.
                     */
                    index = 0;

                    /* Store callback.
                     */
                    this.callback = callback;

                    /* Start reading.
                     */
                    reading = true;

                    /* Set teller name.
                     */
                    if(name == null || name == string.Empty){
                        // A null or empty name hides the name label instead of showing a blank
                        // one.
                        tellerName.gameObject.SetActive(false);
                    }else{
                        tellerName.gameObject.SetActive (true);
                        tellerName.text = name;
                    }

                    /* Read first text.
                     */
                    ReadText();

                    /* Close automatically after waiting.
                     */
                    if(autoClose){
                        StartCoroutine(
                            WaitSpeaking(
                                () => {
                                    this.DisplayOff(
                                        () => {
                                            // ReadFinish runs only after the fade-out completes,
                                            // so the callback sees the balloon already hidden,
                                            // unless reading had already ended.
                                            this.ReadFinish();
                                        }
                                    );
                                }
                            )
                        );
                    }

                };

                // Already visible: the new talk replaces the current one without fading again.
                if(display){

                    /* Coroutine.
                     */
                    coroutine ();

                }else{

                    /* Clear Texts.
                     */
                    tellerName.text = string.Empty;
                    // Cleared so the previous talk's text does not show during the fade-in; on
                    // this path text must hold at least one page because text[0] is read.
                    talk.text = string.Empty;

                    /* Play FadeIn animation. */
                    PlayFadeIn (coroutine, text[0]);

                }

            }

        }

        /*
         * Display off.
         */
        public void DisplayOff(System.Action callback = null){

            lock(talk){

                System.Action coroutine = () => {

                    /* Reset.
                     */
                    display = false;

                    /* Default talk.
                     */
                    tellerName.text = string.Empty;
                    talk.text = string.Empty;

                    /* Callback with fade-Out.
                     */
                    if(callback != null){
                        callback ();
                    }

                };

                // display stays true, and the texts and callback stay untouched, until the text
                // player's fade-out completes.
                PlayFadeOut (coroutine);

            }

        }

        /* Flip Panel Horizontally.
         */
        public void FlipPanelHorizontally(bool flipped){

            // Resetting first means passing true twice still gives a single 180-degree turn about
            // the Y axis rather than a full turn back to the start.
            panelAnimationPlayer.transform.rotation = defaultPanelRotation;

            if(flipped){
                panelAnimationPlayer.transform.Rotate(Vector3.up * 180f);    
            }

        }

        /*
         * Wait reading for a while.
         */
        private System.Collections.IEnumerator WaitSpeaking(System.Action callback){

            // Example with displaySeconds 3 and displayAddSeconds 1: a voice lasting 4.5 seconds
            // is checked at about 3, 4 and 5 seconds, and the callback runs at about 5.
            yield return new WaitForSeconds (displaySeconds);

            while (AudioManager.IsVoicePlaying()) {
                yield return new WaitForSeconds (displayAddSeconds);
            }

            callback ();

        }

        /*
         * Play fade-In animation.
         */
        private void PlayFadeIn(System.Action callback, string text){

            panelAnimationPlayer.StopCurrent ();
            panelAnimationPlayer.Play ("FadeIn", null);

            // The name players are optional and are animated only when assigned and active
            // themselves, so a hidden name panel is left alone.
            if(namePanelAnimationPlayer != null && namePanelAnimationPlayer.gameObject.activeSelf){
                namePanelAnimationPlayer.StopCurrent ();
                namePanelAnimationPlayer.Play ("FadeIn", null);
            }

            if(nameAnimationPlayer != null && nameAnimationPlayer.gameObject.activeSelf){
                nameAnimationPlayer.StopCurrent ();
                nameAnimationPlayer.Play ("FadeIn", null);
            }

            textAnimationPlayer.StopCurrent ();
            // Only this player carries the callback, so the follow-up runs when the text fade-in
            // completes, whatever state the other players are in.
            textAnimationPlayer.Play ("FadeIn", callback);

        }

        /*
         * Play fade-Out animation.
         */
        private void PlayFadeOut(System.Action callback){

            panelAnimationPlayer.StopCurrent ();
            panelAnimationPlayer.Play ("FadeOut", null);

            if(namePanelAnimationPlayer != null && namePanelAnimationPlayer.gameObject.activeSelf){
                namePanelAnimationPlayer.StopCurrent ();
                namePanelAnimationPlayer.Play ("FadeOut", null);
            }

            if(nameAnimationPlayer != null && nameAnimationPlayer.gameObject.activeSelf){
                nameAnimationPlayer.StopCurrent ();
                nameAnimationPlayer.Play ("FadeOut", null);
            }

            textAnimationPlayer.StopCurrent ();
            // The fade-out follow-up likewise waits only on the text player.
            textAnimationPlayer.Play ("FadeOut", callback);

        }

    }

}
