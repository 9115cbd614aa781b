/*
 * Drives the on-screen side of one enemy monster in battle. It ties an EnemyBattleMonster to its
 * life gauge, image, status icons, element icon, target markers and an
 * EnemyBattleEffectController, and turns the monster's listener callbacks into visual changes.
 * Initialize must run first, because it sets enemyMonster and creates the effect controller that
 * AddOnDropTreasure, GetEffectController and the show and hide helpers use. ApplyBattleSession
 * then writes saved speed, life, tactics and extra statuses back onto the monster. Taps are passed
 * to subscribers as target events, and OnProgress drives the barrier gauge, the speed gauge and
 * the warning aura as the monster's action progresses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using Selririx.Framework;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Models.Entities.User;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Battle;
using TutorialStatus = Selririx.Moefan.Models.Entities.User.TutorialStatus;

namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyMonsterController : SelririxMonoBehaviour
    {
        public float enemySkillCutInSecond = 0.25f;
        public float enemySkillCutInWaitSecond = 1.5f;
        public float enemyMonsterDamagedEffectSecond = 1.0f;
        public float enemyMonsterDiedEffectSecond = 1.0f;
        public float enemyMonsterDamagedGaugeEffectSecond = 0.2f;

        public EnemyBattleMonster enemyMonster;

        public EnemyMonsterLifePointController enemyMonsterLifePointController;
        public BarrierLifePointController barrierLifePointController;
        public EnemyMonsterTargetController enemyMonsterTargetController;
        public EnemyMonsterSkillTargetController enemyMonsterSkillTargetController;
        public EnemyMonsterDamagedTextController enemyMonsterDamagedTextController;

        public GameObject effectPositionObject;

        public GameObject warnAura;
        /// <summary>
        /// Also acts as the flag for whether the warning aura is up: OnProgress and
        /// OnDisturbAccepted check it for null before spawning or destroying. Unity's overloaded
        /// null check treats it as null once a destroyed aura is actually gone, so the aura can be
        /// spawned again later.
        /// </summary>
        GameObject warnAuraObject;
        ActionProgressObject tempProgressObject;
        /// <summary>
        /// Assigned inside the child-component callback in Initialize, so if several children carry
        /// the component, the field keeps the last one the callback receives.
        /// </summary>
        EnemyMonsterImageController enemyMonsterImageController;

        public GameObject monsterSkillCutIn;
        public GameObject monsterWarnSkillCutIn;
        public GameObject monsterPreCutIn;
        public GameObject enemyAttackEffectPrefab;
        public GameObject enemyDiedEffectPrefab;
        GameObject enemyDiedEffectObject;
        public GameObject droppableTreasurePrefab;
        public string treasureImageName;
        public GameObject stunEffectPrefab;
        Coroutine stunEffect;
        public MonsterStatusIconsController monsterStatusIconsController;
        public Image elementIcon;
        public EnemyMonsterActiveGaugeController enemyMonsterActiveGaugeController;

        /// <summary>
        /// Each event starts with an empty handler, so the code can invoke it directly without a
        /// null check.
        /// </summary>
        public event Action<BattleMonster> onSelectNormalTarget = (BattleMonster em) => { };

        public event Action<BattleMonster> onRemoveNormalTarget = (BattleMonster em) => { };

        public event Action<BattleMonster> onSelectSkillTarget = (BattleMonster em) => { };

        public event Action<BattleMonster> onRemoveSkillTarget = (BattleMonster em) => { };

        public event Action<BattleMonster> onCommitSelectingSkillTarget = (BattleMonster em) => { };

        /// <summary>
        /// Initialize replaces this handler and onUseSkillAfter with empty ones, which drops any
        /// subscribers attached before it ran.
        /// </summary>
        public event Action<bool> onUseSkillBefore = (bool b) => { };

        public event Action<bool> onUseSkillAfter = (bool b) => { };

        EnemyBattleEffectController enemyBattleEffectController;

        /// <summary>
        /// Set by ShowGameObjects and HideGameObjects and passed on to the effect controller
        /// whenever it exists.
        /// </summary>
        private bool isShow;

        public void Initialize(EnemyBattleMonster monster)
        {
            // On the first call enemyBattleEffectController is still null, so this pass only
            // changes visibility and skips the effect controller. Together with
            // HideGameObjects(true) below, it leaves every child without an image controller
            // inactive and the image hidden.
            ShowGameObjects(false);

            enemyMonster = monster;

            enemyMonsterLifePointController.Initialize(monster);
            enemyMonster.onChangeLifePointListener += OnChangeLifePoint;

            ForAllChildComponents<EnemyMonsterImageController>(i =>
            {
                enemyMonsterImageController = i;
                enemyMonsterImageController.Initialize(monster);
            });

            // Setup StatusIcons
            monsterStatusIconsController.Initialize(() => {
                return enemyMonster.GetEnableExtraStatus();
            } );

            // Element Icon
            elementIcon.sprite = BattleResourceManager.Instance.LoadElementIcon(enemyMonster.Param.Element, true);

            // Clears any normal or skill selection markers left from earlier use of this object.
            OnRemoveAllTargetAfter();

            HideGameObjects(true);

            onUseSkillBefore = (bool b) => { };

            onUseSkillAfter = (bool b) => { };

            enemyMonster.onProgressListener += OnProgress;
            enemyMonster.onDisturbAccepted += OnDisturbAccepted;

            enemyMonsterActiveGaugeController.SetInvisible();
            barrierLifePointController.SetInvisible();

            // Reuses an existing EnemyBattleEffectController on this object if there is one,
            // instead of adding a second.
            enemyBattleEffectController = GetComponentOrAddComponent<EnemyBattleEffectController>();
            enemyBattleEffectController.Initialize(
                enemyMonster,
                this,
                enemyMonsterImageController,
                enemyMonsterLifePointController,
                enemyMonsterDamagedTextController,
                barrierLifePointController,
                monsterWarnSkillCutIn,
                monsterSkillCutIn,
                stunEffectPrefab,
                enemyDiedEffectPrefab,
                droppableTreasurePrefab,
                effectPositionObject
            );
            // Passes the final isShow value. After HideGameObjects this is false whenever any
            // child lacks an EnemyMonsterImageController.
            enemyBattleEffectController.SetShow(isShow);
        }

        public void AddOnDropTreasure(Action<QuestMonsterDrop> action)
        {
            // Throws a NullReferenceException if called before Initialize has created the effect
            // controller.
            enemyBattleEffectController.onDropTreasure += action;
        }

        public void ApplyBattleSession(MonsterActionManager monsterActionManager, BattleSession battleSession, BattleEnemyMonsterSession battleEnemyMonsterSession)
        {
            // Looks up the progress entries for this monster's action object type and sets the
            // saved speed only on the entry whose action object Id matches this monster. When no
            // entry matches, the speed step does nothing.
            monsterActionManager.FindProgressByActionObjectType(GetMonster().GetActionObjectType()).FindOption(l => l.actionObject.Id() == GetMonster().Id()).Each(l =>
            {
                l.SetCurrentSpeed(battleEnemyMonsterSession.currentSpeed);
            });
            // The model's life is set first, and the gauge then reads CurrentLifePoint back, so
            // the display shows whatever value the model stored.
            GetMonster().SetLifePoint(battleEnemyMonsterSession.lifePoint);
            enemyMonsterLifePointController.SetCurrentLifePoint(GetMonster().CurrentLifePoint);
            GetMonster().SetNextTactics(battleEnemyMonsterSession.enemyTactics);
            GetMonster().SetEnemyTacticsSetHistories(battleEnemyMonsterSession.enemyTacticsSetHistories);
            GetMonster().FinishFirstAttack = battleEnemyMonsterSession.finishFirstAttack;

            List<BattleExtraStatusSession> extraStatus = battleEnemyMonsterSession.extraStatus;

            List<UniRx.Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>> buffs = new List<UniRx.Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>>();
            List<UniRx.Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>> debuffs = new List<UniRx.Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>>();
            // Each saved status is rebuilt as an AbilityParameter that targets this monster, plus
            // a command whose duration is overridden with the remaining effectCount. Every status
            // whose ability type is not Buff goes into debuffs.
            extraStatus.ForEach(l =>
            {
                AbilityParameter param = new AbilityParameter();
                param.Bonus = new Rate(l.bonus);
                param.Duration = l.effectCount;
                param.EffectPattern = l.effectPattern;
                param.Element = Elements.GetElement(l.element);
                param.IsDefenseThrough = l.isDefenseThrough;
                param.Power = l.power;
                param.Target = SkillParameter.GetTarget(l.target);
                param.TargetObject = this.GetMonster();
                param.Ability = SkillParameter.GetAbility(l.ability);

                AddedExtraStatusAbiliityCommand abilityCommand = new AddedExtraStatusAbiliityCommand(param.Ability);
                abilityCommand.SetOverrideDuration(l.effectCount);

                UniRx.Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand> tuple = new UniRx.Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>(param, abilityCommand);
                if (abilityCommand.GetAbilityType() == AbilityType.Buff)
                {
                    buffs.Add(tuple);
                }
                else
                {
                    debuffs.Add(tuple);
                }
            });

            // All debuffs are executed before any buff, regardless of the order in the saved list.
            debuffs.ForEach(l =>
            {
                l.Item2.Execute(null, l.Item1);
            });

            buffs.ForEach(l =>
            {
                l.Item2.Execute(null, l.Item1);
            });

            // Icons are refreshed once, after every restored status has been executed.
            monsterStatusIconsController.RefreshIcons();
        }

        /// <summary>
        /// Called through onProgressListener with the monster's progress rate. The barrier handling
        /// runs before the tutorial check, so it still applies during the tutorial.
        /// </summary>
        void OnProgress(ActionProgressObject obj, float progressRate)
        {
            // Shows the barrier gauge the first time the monster uses a barrier while the gauge is
            // hidden. It is sized from the existing barrier status's power and effect count; if no
            // such status exists, the gauge becomes visible without being initialized.
            if (enemyMonster.UseBarrier() && !barrierLifePointController.IsVisible())
            {
                barrierLifePointController.SetVisible();
                var existentExtraStatus = enemyMonster.GetBarrierStatus();
                if (existentExtraStatus.IsDefined())
                {
                    barrierLifePointController.Initialize(existentExtraStatus.Get().AbilityParameter.Power, existentExtraStatus.Get().EffectCount);
                }
            }

            // The gauge is hidden only when both conditions hold: no barrier is in use and the
            // remaining barrier life is zero or less.
            if (!enemyMonster.UseBarrier() && barrierLifePointController.RestLifePoint() <= 0)
            {
                barrierLifePointController.SetInvisible();
            }

            if (UserDataManager.Instance.CurrentUser.tutorialStatus == TutorialStatus.Battle1)
            {
                // チュートリアル時は速度ゲージと強襲を出さない
                return;
            }

            enemyMonsterActiveGaugeController.SetValue(progressRate);

            // For example, a warned monster at rate 0.3 with no aura queues ShowWarnAura once and
            // shows the speed gauge. At rate 0.2, or for a monster that is not warned, the else
            // branch removes the aura and hides the gauge on every call.
            if (enemyMonster.IsWarn() && progressRate > 0.25f)
            {
                if (warnAuraObject == null)
                {
                    // The aura is spawned through BattleEffectManager's effect queue rather than
                    // directly, so warnAuraObject is assigned only when that coroutine runs.
                    BattleEffectManager.Instance.AddEffect(EffectUtils.Exec(ShowWarnAura()));
                    tempProgressObject = obj;
                    enemyMonsterActiveGaugeController.SetVisible();
                }
            }
            else
            {
                if (warnAuraObject != null)
                {
                    Destroy(warnAuraObject);
                    tempProgressObject = null;
                }
                enemyMonsterActiveGaugeController.SetInvisible();
            }
        }

        /// <summary>
        /// Removes the warning aura when a disturb is accepted. The speed gauge is left as it is
        /// until the next OnProgress call sets its visibility.
        /// </summary>
        void OnDisturbAccepted()
        {
            if (warnAuraObject != null)
            {
                if (tempProgressObject != null)
                {
                    tempProgressObject = null;
                }

                Destroy(warnAuraObject);
            }
        }

        IEnumerator ShowWarnAura()
        {
            // The aura becomes a child of this monster. The pre-cut-in is parented three levels
            // up, outside the monster's own hierarchy, and SetParent with false keeps its local
            // transform values, so the monster needs at least three ancestors.
            warnAuraObject = InstantiateAsChild(warnAura);
            GameObject preCutIn = Instantiate(monsterPreCutIn);
            preCutIn.transform.SetParent(transform.parent.parent.parent, false);
            preCutIn.GetComponent<EnemyMonsterPreCutInController>().DoCutIn(enemyMonster);

            // Keeps the coroutine running for two seconds after the cut-in starts.
            yield return new WaitForSeconds(2.0f);
        }

        /// <summary>
        /// Image children are shown through their controller and mark isShow true. All other
        /// children are activated only when showMainVisualOnly is false.
        /// </summary>
        void ShowGameObjects(bool showMainVisualOnly)
        {
            ForAllChildsWithIndex(g => true, (i, gg) =>
            {
                if (gg.GetComponent<EnemyMonsterImageController>() != null)
                {
                    gg.GetComponent<EnemyMonsterImageController>().Show();
                    isShow = true;
                    if (enemyBattleEffectController != null)
                    {
                        enemyBattleEffectController.SetShow(isShow);
                    }
                }
                else if (!showMainVisualOnly)
                {
                    gg.SetActive(true);
                }
            });
        }

        /// <summary>
        /// Children without an image controller are always deactivated and set isShow to false,
        /// even when hideMainVisual is false and the image itself stays visible.
        /// </summary>
        public void HideGameObjects(bool hideMainVisual)
        {
            ForAllChildsWithIndex(g => true, (i, gg) =>
            {
                if (gg.GetComponent<EnemyMonsterImageController>() == null)
                {
                    gg.SetActive(false);
                    isShow = false;
                    if (enemyBattleEffectController != null)
                    {
                        enemyBattleEffectController.SetShow(isShow);
                    }
                }
                else if (hideMainVisual)
                {
                    gg.GetComponent<EnemyMonsterImageController>().Hide();
                }
            });
        }

        public void ActivateNormalTargetIcon()
        {
            enemyMonsterTargetController.Activate();
        }

        public void DeactivateNormalTargetIcon()
        {
            enemyMonsterTargetController.Deactivate();
        }

        /// <summary>
        /// Only the skill's element is checked, and only against None. The Good, Bad or Even choice
        /// compares the player monster's element with the enemy's. For example, an attacking skill
        /// with an element, used by a player monster whose element is enhanced against the enemy,
        /// gives Good.
        /// </summary>
        public void ShowSkillTargetIcon(UserSkill skill, BattleMonster playerMonster)
        {
            SkillTargetType type;

            // 回復、属性無し、属性が合致していない場合は無条件で、NAを表示する。
            Element skillElement = skill.GetAttackElement();
            if (!skill.HasAbilityAttack() || skillElement == Element.None)
            {
                type = SkillTargetType.NA;
            }
            else
            {
                if (Elements.IsEnhanced(playerMonster.Param.Element, enemyMonster.Param.Element))
                {
                    type = SkillTargetType.Good;
                }
                else if (Elements.IsWeaken(playerMonster.Param.Element, enemyMonster.Param.Element))
                {
                    type = SkillTargetType.Bad;
                }
                else
                {
                    type = SkillTargetType.Even;
                }
            }

            enemyMonsterSkillTargetController.Show();
            enemyMonsterSkillTargetController.SetType(type);
        }

        public void HideSkillTargetIcon()
        {
            enemyMonsterSkillTargetController.Hide();
        }

        /// <summary>
        /// Works as a toggle. Selecting raises onSelectNormalTarget before the marker is set and
        /// plays the tap sound. Tapping an already selected monster raises onRemoveNormalTarget and
        /// then clears the marker.
        /// </summary>
        public void OnTap()
        {
            // 生存している場合のみタップできる
            if (enemyMonster.IsAlive())
            {
                if (!enemyMonsterTargetController.IsSelected)
                {
                    onSelectNormalTarget(enemyMonster);
                    enemyMonsterTargetController.SetSelection();

                    AudioClip clip = AudioResourceManager.Instance.ReadSE(SEKey.BattleEnemyTap);
                    AudioManager.PlayForSE(clip);
                }
                else
                {
                    onRemoveNormalTarget(enemyMonster);
                    OnRemoveNormalTargetAfter();
                }
            }
            else
            {
                // A dead monster raises no event; both markers are simply cleared.
                OnRemoveAllTargetAfter();
            }
        }

        public void OnTapAsSelectingSkillTarget()
        {
            // 生存している場合のみタップできる
            if (enemyMonster.IsAlive())
            {
                // Unlike OnTap, this does not toggle: every tap on a living monster raises the
                // commit event again.
                onCommitSelectingSkillTarget(enemyMonster);

                AudioClip clip = AudioResourceManager.Instance.ReadSE(SEKey.BattleEnemyTap);
                AudioManager.PlayForSE(clip);
            }
            else
            {
                OnRemoveAllTargetAfter();
            }
        }

        public bool ContainsInRect(Vector3 screenPoint, Camera cam = null)
        {
            // When no camera is given, the test uses Camera.main against this object's
            // rectTransform.
            cam = cam ?? Camera.main;
            return RectTransformUtility.RectangleContainsScreenPoint(base.rectTransform, screenPoint, cam);
        }

        /// <summary>
        /// The lifePoint argument is not used. When the monster is dead, removal events are raised
        /// for whichever markers are selected, so subscribers drop it as a target before the
        /// markers are cleared.
        /// </summary>
        public void OnChangeLifePoint(long lifePoint)
        {
            if (!enemyMonster.IsAlive())
            {
                if (enemyMonsterTargetController.IsSelected)
                {
                    onRemoveNormalTarget(enemyMonster);
                    OnRemoveNormalTargetAfter();
                }

                if (enemyMonsterSkillTargetController.IsSelected)
                {
                    onRemoveSkillTarget(enemyMonster);
                    OnRemoveSkillTargetAfter();
                }
            }
        }

        public void OnRemoveNormalTargetAfter()
        {
            enemyMonsterTargetController.RemoveSelection();
        }

        public void OnRemoveSkillTargetAfter()
        {
            enemyMonsterSkillTargetController.RemoveSelection();
        }

        public void OnRemoveAllTargetAfter()
        {
            OnRemoveNormalTargetAfter();
            OnRemoveSkillTargetAfter();
        }

        public void DoEncountEffect()
        {
            // 生存している場合のみエフェクトを発生させる
            if (!GetMonster().IsAlive())
            {
                return;
            }

            // Activates every child and shows the image before the encount effect plays, so a dead
            // monster keeps whatever hidden state Initialize left.
            ShowGameObjects(false);
            enemyMonsterImageController.DoEncountEffect(null);
        }

        public void RefreshMonsterStatusIcons()
        {
            monsterStatusIconsController.RefreshIcons();
        }

        public EnemyBattleEffectController GetEffectController()
        {
            return enemyBattleEffectController;
        }

        public EnemyBattleMonster GetMonster()
        {
            return enemyMonster;
        }

        public void Appear()
        {
            // 生存している場合のみ登場
            if (!GetMonster().IsAlive())
            {
                return;
            }

            // Dead monsters return early and are never made to appear.
            enemyMonsterImageController.Appear();
        }
    }
}
