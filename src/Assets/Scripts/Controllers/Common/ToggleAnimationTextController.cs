/*
 * Shows a first string and, when a non-empty second string is given, endlessly alternates two Text
 * components by cross-fading their alpha. Initialize sets the texts and starting alpha and must
 * come before Render, which starts the loop only when there is a second string; with autoPlay,
 * Start does both using the inspector strings. Reinitializing stops a running loop first.
 */
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common{

    public class ToggleAnimationTextController : SelririxMonoBehaviour{

        /* Text components to cross-fade.
         */
        public Text firstText;
        public Text secondText;

        /* Texts.
         */
        public string first;
        public string second;

        /* Fade-In and out second.
         */
        public float fadeSeconds = 1.0f;

        /* First Wait until going to second.
         */
        public float interval = 1.0f;

        /* Automatically play when Start.
         */
        public bool autoPlay = false;

        /* Inner data. */
        private bool initialized = false;
        private Coroutine coroutine;

        /* Has second ? */
        private bool hasSecond = false;

        /*
         * Initialize.
         */
        private void Awake(){
            initialized = false;
            hasSecond = false;
        }

        /* Start.
         */
        private void Start(){
            if(autoPlay){
                Initialize(first, second);
                this.Render ();
            }
        }

        /* Initialize with first only.
         */
        public void Initialize(string first){
            Initialize (first, null);
        }

        /* Initialize.
         */
        public void Initialize(string first, string second){

            // Stops the loop of a previous initialization and clears its state; on the first call
            // it does nothing because initialized is still false.
            Destroy ();

            this.first = first;
            this.second = second;

            // Only a non-null, non-empty second string enables the cross-fade; otherwise hasSecond
            // keeps the false set by Awake or Destroy.
            if(this.second != null && this.second != string.Empty){
                hasSecond = true;
            }

            /* First is always same...
             */
            firstText.text = this.first;

            /* Second is optional...
             */
            if (hasSecond) {
                secondText.text = second;
            }else{
                secondText.text = string.Empty;
            }

            /* Clear all alpha.
             */
            firstText.CrossFadeAlpha(1, 0, false);
            // A zero duration applies the alpha immediately, so the first text starts fully
            // visible and the second hidden.
            secondText.CrossFadeAlpha(0, 0, false);

            initialized = true;

        }

        private void Destroy(){

            if(!initialized){
                return;
            }

            if(coroutine != null){
                StopCoroutine (coroutine);
            }

            first = null;
            second = null;
            hasSecond = false;

            initialized = false;

        }

        /*
         * Create coroutine to rendering.
         */
        public void Render(){

            if(!initialized){
                return;
            }

            /* If no second, no rendering.
             */
            if(!hasSecond){
                // With only one string, the first text stays shown and no coroutine is started.
                return;
            }

            coroutine = StartCoroutine (RenderCoroutine());
            
        }

        /*
         * Rendering.
         */
        public System.Collections.IEnumerator RenderCoroutine(){

            // Timing example with fadeSeconds 1 and interval 1: the first fade starts after 1
            // second, then each loop takes 4 seconds: 1 fading to the second text, 1 holding it, 1
            // fading back and 1 holding the first.
            yield return new WaitForSeconds (interval);

            while (true) {

                firstText.CrossFadeAlpha (0, fadeSeconds, false);
                secondText.CrossFadeAlpha (1, fadeSeconds, false);

                /* Wait closed.
                 */
                yield return new WaitForSeconds (fadeSeconds);

                /* Wait until going to second.
                 */
                yield return new WaitForSeconds (interval);

                firstText.CrossFadeAlpha (1, fadeSeconds, false);
                secondText.CrossFadeAlpha (0, fadeSeconds, false);

                /* Wait closed.
                 */
                yield return new WaitForSeconds (fadeSeconds);

                /* Wait until going to first.
                 */
                yield return new WaitForSeconds (interval);

            }

        }

    }

}
