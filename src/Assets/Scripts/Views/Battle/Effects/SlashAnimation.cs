/*
 * Plays a three-stage slash effect on pairs of sprite objects; Start launches six independent
 * coroutines at once, one per object, so the stages overlap and are separated only by their own
 * delays. Stage 1 stretches its objects horizontally and recolors them from the first frame, stage
 * 2 drops its objects from 50 units above while shrinking them over one or more passes, and stage
 * 3 stays hidden until its delay ends and then scales on both axes with a gradient. Every stage
 * samples its curves by elapsed seconds, waits for end of frame between steps and sets its own
 * final scale.
 */
using Selririx.Framework;
using System.Collections;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle.Effects
{
    public class SlashAnimation : SelririxMonoBehaviour
    {
        public GameObject slash1aObject;

        public GameObject slash1bObject;

        public AnimationCurve slash1ScaleCurve;

        public Gradient slash1GradientCurve;

        /// <summary>
        /// Duration of stage 1 in seconds; the scale curve and gradient are sampled with elapsed
        /// seconds, so their keys are read in that same range.
        /// </summary>
        public float slash1EffectSecond = 0.5f;

        public GameObject slash2aObject;

        public GameObject slash2bObject;

        public float slash2aDelaySecond = 0.5f;

        public float slash2aEffectSecond = 0.4f;

        /// <summary>
        /// Number of stage 2 passes; an integer counter is compared against this float, so 1.0
        /// gives one pass and 1.5 gives two.
        /// </summary>
        public float slash2aEffectCount = 1.0f;

        public float slash2bDelaySecond = 0.5f;

        public float slash2bEffectSecond = 0.4f;

        public float slash2bEffectCount = 1.0f;

        public GameObject slash3aObject;

        public GameObject slash3bObject;

        public AnimationCurve slash3XScaleCurve;

        public AnimationCurve slash3YScaleCurve;

        public Gradient slash3GradientCurve;

        public float slash3DelaySecond = 0.5f;

        public float slash3EffectSecond = 0.4f;

        void Start()
        {
            StartCoroutine(DoSlash1Animation(slash1aObject));
            StartCoroutine(DoSlash1Animation(slash1bObject));
            StartCoroutine(DoSlash2Animation(slash2aObject, slash2aDelaySecond, slash2aEffectSecond, slash2aEffectCount));
            StartCoroutine(DoSlash2Animation(slash2bObject, slash2bDelaySecond, slash2bEffectSecond, slash2bEffectCount));
            StartCoroutine(DoSlash3Animation(slash3aObject));
            StartCoroutine(DoSlash3Animation(slash3bObject));
        }

        /// <summary>
        /// The curve and gradient are sampled before deltaTime is added, so the last sample lies
        /// below slash1EffectSecond and the final state comes from the line after the loop.
        /// </summary>
        private IEnumerator DoSlash1Animation(GameObject slashObject)
        {
            Vector3 defaultScale = slashObject.transform.localScale;
            SpriteRenderer[] renderers = slashObject.GetComponentsInChildren<SpriteRenderer>();
            float currentTime = 0.00f;

            while (currentTime < slash1EffectSecond)
            {
                float scale = slash1ScaleCurve.Evaluate(currentTime);
                Color color = slash1GradientCurve.Evaluate(currentTime);

                currentTime += Time.deltaTime;

                slashObject.transform.localScale = new Vector3(defaultScale.x * scale, defaultScale.y, defaultScale.z);
                foreach (SpriteRenderer renderer in renderers)
                {
                    renderer.color = color;
                }

                yield return new WaitForEndOfFrame();
            }

            slashObject.transform.localScale = new Vector3(0, 0, defaultScale.z);
        }

        private IEnumerator DoSlash2Animation(GameObject slashObject, float slashDelaySecond, float slashEffectSecond, float slashEffectCount)
        {
            Vector3 defaultPositon = slashObject.transform.localPosition;
            // Raises the object 50 local units before the delay so it starts above its resting
            // spot; the first pass then slides it back down by that distance.
            slashObject.transform.localPosition = new Vector3(defaultPositon.x, defaultPositon.y + 50, defaultPositon.z);

            yield return new WaitForSeconds(slashDelaySecond);

            // Keys are built from slashEffectSecond: with 0.4 s the scale keys sit at 0, 0.08 and
            // 0.4 s (1.0, 0.8, 0.1) and the position keys at 0, 0.04, 0.36 and 0.4 s (0, 0.8,
            // 0.99, 1.0).
            AnimationCurve scaleCurve = new AnimationCurve();
            float lastScale = 0.1f;
            scaleCurve.AddKey(0.00f, 1.00f);
            scaleCurve.AddKey(slashEffectSecond * 0.2f, 0.8f);
            scaleCurve.AddKey(slashEffectSecond, lastScale);

            AnimationCurve positionCurve = new AnimationCurve();
            positionCurve.AddKey(0.00f, 0.00f);
            positionCurve.AddKey(slashEffectSecond * 0.1f, 0.8f);
            positionCurve.AddKey(slashEffectSecond * 0.9f, 0.99f);
            positionCurve.AddKey(slashEffectSecond, 1.0f);

            Vector3 defaultScale = slashObject.transform.localScale;

            int currentCount = 0;

            Vector3 animationDefaultPosition = slashObject.transform.localPosition;
            // Read after the lift, so this is normally 50; the first pass lowers the object by
            // this times the position curve, e.g. 40 units at the 0.8 key.
            float moveVelocity = animationDefaultPosition.y - defaultPositon.y;

            while (currentCount < slashEffectCount)
            {
                float currentTime = 0.00f;

                while (currentTime < slashEffectSecond)
                {
                    float scale = scaleCurve.Evaluate(currentTime);
                    float pos = positionCurve.Evaluate(currentTime);

                    currentTime += Time.deltaTime;

                    slashObject.transform.localScale = new Vector3(defaultScale.x * scale, defaultScale.y, defaultScale.z);
                    // Only the first pass moves the object; later passes replay the shrink in
                    // place.
                    if (currentCount == 0)
                    {
                        float y = moveVelocity * pos;

                        slashObject.transform.localPosition = new Vector3(
                            animationDefaultPosition.x,
                            animationDefaultPosition.y - y,
                            animationDefaultPosition.z);
                    }

                    yield return new WaitForEndOfFrame();
                }

                // Snaps the width to the curve's end value 0.1, since the sampled loop never
                // evaluates the final key exactly.
                slashObject.transform.localScale = new Vector3(defaultScale.x * lastScale, defaultScale.y, defaultScale.z);
                currentCount++;
            }

            slashObject.transform.position = new Vector3(defaultPositon.x, defaultPositon.y, defaultPositon.z);
            slashObject.transform.localScale = new Vector3(0, 0, defaultScale.z);
        }

        private IEnumerator DoSlash3Animation(GameObject slashObject)
        {
            Vector3 defaultScale = slashObject.transform.localScale;
            // Hides the object horizontally during the delay so it does not show at full size
            // before its stage begins.
            slashObject.transform.localScale = new Vector3(0, defaultScale.y, defaultScale.z);

            yield return new WaitForSeconds(slash3DelaySecond);

            SpriteRenderer[] renderers = slashObject.GetComponentsInChildren<SpriteRenderer>();
            float currentTime = 0.00f;

            while (currentTime < slash3EffectSecond)
            {
                float scaleX = slash3XScaleCurve.Evaluate(currentTime);
                float scaleY = slash3YScaleCurve.Evaluate(currentTime);
                Color color = slash3GradientCurve.Evaluate(currentTime);

                currentTime += Time.deltaTime;

                slashObject.transform.localScale = new Vector3(defaultScale.x * scaleX, defaultScale.y * scaleY, defaultScale.z);
                foreach (SpriteRenderer renderer in renderers)
                {
                    renderer.color = color;
                }

                yield return new WaitForEndOfFrame();
            }

            slashObject.transform.localScale = new Vector3(0, defaultScale.y, defaultScale.z);
        }
    }
}
