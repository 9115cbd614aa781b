/*
 * Drives one EmotePlayer variable from a curve. The chosen enum member picks the variable by its
 * position in variableList, and each sampled value is clamped to that variable's range before
 * being set by label.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class EmotePartsCurveTween : AbstractCurveTween
    {
        /// <summary>
        /// Members are cast to int and used as indexes into variableList, so their order must match
        /// that list's order.
        /// </summary>
        public enum EmoteVariables
        {
            move_UD,
            move_LR,
            head_UD,
            head_LR,
            head_slant,
            body_UD,
            body_LR,
            body_slant,
            face_eye_UD,
            face_eye_LR,
            face_eye_open,
            face_eyebrow,
            face_mouth,
            face_talk,
            face_tears,
            face_cheek,
            act_sp,
            fade_a,
            fade_b,
            fade_c,
            fade_x,
            fade_y,
            fade_z,
        }

        public EmoteVariables actionTarget;

        private EmotePlayer emotePlayer;

        protected override void InitPlay()
        {
            emotePlayer = target.GetComponent<EmotePlayer>();
        }

        protected override void ApplyAnimation(float curveValue)
        {
            SetVariableValue((int)(this.actionTarget), curveValue);
        }

        private void SetVariableValue(int index, float value)
        {
            var variableList = this.emotePlayer.variableList;
            EmotePlayer.Variable variable = variableList[index];

            // Example: with a range of -30 to 30, a curve value of 45 is sent as 30.
            if (value > variable.maxValue)
            {
                value = variable.maxValue;
            }

            if (value < variable.minValue)
            {
                value = variable.minValue;
            }

            this.emotePlayer.SetVariable(variable.label, value, 0f, 0f);
        }
    }
}
