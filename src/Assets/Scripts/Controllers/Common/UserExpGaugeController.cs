/*
 * Drives an experience gauge between a user's before and after states, reporting experience as the
 * gauge advances. Initialize computes the gained experience and each state's fill fraction within
 * its level and hands them to the base gauge. Progress then either delegates to the base animation
 * or, when the user was already at the last level, runs its own countdown with the slider held
 * full.
 */
using UnityEngine;
using System.Collections;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Common{

    /* User experience gauge.
     * Implemention: update and finish.
     */
    public class UserExpGaugeController : ExpGaugeController{

        /* Experiences from the first to last.
         * ReadOnly.
         */
        public long GotExp{ get; private set; }
        public long RestExp{ get; private set; }

        /* Users before, during and after.
         */
        private User beforeUser;
        private User currentUser;
        private User afterUser;

        /* Initialize.
         */
        public void Initialize(User beforeUser, User afterUser){

            this.beforeUser = beforeUser;
            this.afterUser = afterUser;
            currentUser = this.beforeUser;
            // GotExp is the total gained; RestExp starts equal to it and is rewritten as Progress
            // runs.
            GotExp = this.afterUser.exp - currentUser.exp;
            RestExp = GotExp;

            float minRate = CalcRate(this.beforeUser);
            float maxRate = CalcRate(this.afterUser);
            int minLevel = this.beforeUser.currentLevel.level;
            int maxLevel = this.afterUser.currentLevel.level;

            Initialize(minRate, maxRate, minLevel, maxLevel, !afterUser.NextLevel.IsDefined());

        }

        /* Calc user rate.
         */
        private float CalcRate(User user){

            Option<UserLevel> next = user.NextLevel;
            if(next.IsDefined()){

                UserLevel current = user.currentLevel;
                UserLevel nNext = next.Get();
                // Fraction of the way from the current level's exp to the next level's: with 100
                // and 200, a user at 150 gives 0.5. At the last level there is no next level, so
                // the rate is 0.
                return (float)(user.exp - current.exp) / (float)(nNext.exp - current.exp);

            }

            return 0f;

        }

        /* Progress gauge. 
         */
        public void Progress(float levelUpSeconds, System.Action<long> onProgress, System.Action<long> onLevelUp, System.Action onFinish){

            if(!beforeUser.NextLevel.IsDefined()){

                /* MaxLevel.
                 */
                StartCoroutine (ProgressMaxLevel (levelUpSeconds, onProgress, onFinish));

            }else{

                base.Progress (
                    levelUpSeconds,
                    (float c) => {

                        // The base reports a fraction c, and this maps it to exp: with GotExp 500
                        // and c 0.4, 200 is reported.
                        RestExp = (long)(GotExp * c);
                        onProgress((long)RestExp);

                    },
                    (int l) => {
                        onLevelUp((long)l);
                    },
                    () => {
                        onFinish();
                    }
                );

            }

        }

        /*
         * Special processing for MaxLevel.
         * After MaxLevel, do not add level.
         */
        private System.Collections.IEnumerator ProgressMaxLevel(float levelUpSeconds, System.Action<long> onProgress, System.Action onFinish){

            /* Fix slider.
             */
            slider.value = 1f;

            float totalAddedRate = 0f;

            while (true) {

                /* Add rate.
                 */
                float addRate = Time.deltaTime / levelUpSeconds;
                // Example with GotExp 500 and levelUpSeconds 2: after 1 second the added rate is
                // about 0.5 and RestExp is about 250.
                totalAddedRate += addRate;

                /* Update exp.
                 */
                long totalAddedExp = (long)(GotExp * totalAddedRate);

                /* Rest exp.
                 */
                this.RestExp = GotExp - totalAddedExp;
                // Clamping to 0 ends the loop once the added rate reaches 1; the 0 is still
                // reported before onFinish, and a GotExp of 0 finishes on the first frame.
                if(this.RestExp < 0){ this.RestExp = 0; }

                /* Update next.
                 */
                onProgress ((long)RestExp);

                if(this.RestExp == 0){ break; }

                yield return new WaitForEndOfFrame();

            }

            onFinish ();

        }

    }

}
