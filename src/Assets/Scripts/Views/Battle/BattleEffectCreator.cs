/*
 * Turns one ActionResult into a single sequential effect tree for the battle view. The tree locks
 * the player's skill selection around enemy skills and shows the acting monster's cut-in and
 * action start. It then runs all owner actions in parallel with staggered starts, followed by each
 * target's reaction end, the owner's action end and a short pause. Controllers come from the
 * container, looked up by battle object.
 */
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views.Battle;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
    public class BattleEffectCreator
    {
        /// <summary>
        /// アクション実行結果を表示するエフェクトを作成して返却するメソッド
        /// </summary>
        public Effect Create(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            // A null or empty result yields an empty sequence rather than null, so the caller
            // always gets something runnable.
            if (actionResult == null || actionResult.IsEmpty())
            {
                return Seq();
            }

            SequentialEffect main = Seq();

            BattleMonster actionOwner = actionResult.ActionOwner;
            BattleEffectController ownerController = becc.GetByBattleObject(actionOwner);

            //敵のスキル使用なので、プレイヤーのスキル使用を禁止にする
            if (actionResult.Skill != null && actionOwner.IsEnemy())
            {
                // Skill selection is disabled as the first step, before the cut-in, and re-enabled
                // only at the end of the same sequence.
                main.Add(Exec(DisableSkillSelect(becc)));
            }

            //スキルが発動した場合は、カットインを見せる
            if (actionResult.Skill != null && actionResult.ActionDetails.Count > 0)
            {
                main.Add(ownerController.CutIn(becc, actionResult));
            }
            
            if(actionResult.ActionDetails.Count > 0)
            {
                main.Add(ownerController.ActionBegin(becc, actionResult));
            }

            var actions = new List<Effect>();

            // The player's voice plays when Create is called, not when the effect runs: a skill
            // with a voiceId plays that voice, a skill without one plays nothing, and a plain
            // attack passes Attack1 and Attack2 to PlayVoice.
            if (actionResult.ActionOwner.IsPlayer() && actionResult.ActionDetails.Count > 0)
            {
                if (actionResult.Skill != null)
                {
                    if (actionResult.Skill.voiceId != null)
                    {
                        long imageId = actionResult.ActionOwner.Param.Monster.GetImageId();
                        AudioClip voice = MonsterResourceManager.Instance.ReadVoice(imageId, actionResult.Skill.voiceId, false);
                        AudioManager.PlayForVoice(voice);
                    }
                }
                else
                {
                    long imageId = actionResult.ActionOwner.Param.Monster.GetImageId();
                    List<VoiceType> voices = new List<VoiceType>
                                             {
                                                 VoiceType.Attack1,
                                                 VoiceType.Attack2
                                             };
                    BattleResourceManager.Instance.PlayVoice(imageId, voices);
                }
            }

            // Each added action starts 0.5 seconds after the previous one, counted across all
            // details and kinds: a detail with damage and recovery, then one with damage, start at
            // 0, 0.5 and 1.0 seconds.
            int skillEffectCount = 0;
            float skillIntervalSecond = 0.5f;

            //リアクションとエフェクト
            foreach (ActionDetail actionDetail in actionResult.ActionDetails)
            {
                if (actionDetail.HasDamage())
                {
                    actions.Add(Seq(Wait(skillIntervalSecond * skillEffectCount++),
                                    ownerController.Action(becc, actionDetail.AbilityParameter, actionDetail.AttackResult)));
                }

                if (actionDetail.HasRecover())
                {
                    actions.Add(Seq(Wait(skillIntervalSecond * skillEffectCount++),
                                    ownerController.Action(becc, actionDetail.AbilityParameter, actionDetail.RecoverResult)));
                }

                if (actionDetail.HasStatusChange())
                {
                    actions.Add(Seq(Wait(skillIntervalSecond * skillEffectCount++),
                                    ownerController.Action(becc, actionDetail.AbilityParameter, actionDetail.StatusChangeResult)));
                }
            }

            // All owner actions run together, and the sequence waits for the longest one before
            // the owner's Chain step.
            main.Add(Sync(actions.ToArray()));
            //スキル発動者(攻撃側)をもとに戻す
            main.Add(ownerController.Chain(actionResult));

            // Reaction ends play one after another in detail order, after every owner action has
            // finished, each on the controller of that detail's target.
            foreach (ActionDetail actionDetail in actionResult.ActionDetails)
            {
                BattleEffectController targetController = becc.GetByBattleObject(actionDetail.AbilityParameter.TargetObject);

                //対象を攻撃している時のエフェクト
                if (actionDetail.HasDamage())
                {
                    main.Add(targetController.ReactionEnd(becc, actionDetail.AbilityParameter, actionDetail.AttackResult));
                }

                //対象を回復しているときのエフェクト
                if (actionDetail.HasRecover())
                {
                    main.Add(targetController.ReactionEnd(becc, actionDetail.AbilityParameter, actionDetail.RecoverResult));
                }

                //ステータス変更しているときのエフェクト
                if (actionDetail.HasStatusChange())
                {
                    main.Add(targetController.ReactionEnd(becc, actionDetail.AbilityParameter, actionDetail.StatusChangeResult));
                }
            }

            main.Add(ownerController.ActionEnd(becc, actionResult));
            // A 0.2-second pause after the owner's action end, measured by WaitEffect's time
            // delta.
            main.Add(Wait(0.2f));

            //敵のスキル使用が終了したので、プレイヤーのスキル使用を許可する
            if (actionResult.Skill != null && actionOwner.IsEnemy()) { 
                main.Add(Exec(EnableSkillSelect(becc)));
            }

            return main;
        }

        /// <summary>
        /// The iterator body runs only when the Exec step is played; the leading yield waits one
        /// frame before player skill selection is switched off.
        /// </summary>
        private IEnumerator DisableSkillSelect(BattleEffectControllerContainer becc)
        {
            yield return null;
            becc.GetPlayerTeamController().DisableSkillSelect();
        }

        /// <summary>
        /// Mirror of DisableSkillSelect, waiting one frame before re-enabling skill selection.
        /// </summary>
        private IEnumerator EnableSkillSelect(BattleEffectControllerContainer becc)
        {
            yield return null;
            becc.GetPlayerTeamController().EnableSkillSelect();
        }

        /// <summary>
        /// Thin wrappers over EffectUtils, so the tree above reads as Seq, Sync, Exec and Wait.
        /// </summary>
        private SequentialEffect Seq()
        {
            return EffectUtils.Seq();
        }

        private Effect Exec(IEnumerator action)
        {
            return EffectUtils.Exec(action);
        }

        private Effect Seq(params Effect[] effects)
        {
            return EffectUtils.Seq(effects);
        }

        private Effect Sync(params Effect[] effects)
        {
            return EffectUtils.Sync(effects);
        }

        private Effect Wait(float second)
        {
            return EffectUtils.Wait(second);
        }
    }
}
