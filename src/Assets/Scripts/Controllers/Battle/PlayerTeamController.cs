/*
 * Builds and runs the player's side of a battle. Initialize pairs each child
 * PlayerMonsterController with a team monster by index and hides the unused slots. It also sets up
 * the life point bar, the status icons and the effect controller, creates one ChainSkill that it
 * shares with the skill controller, and creates one AI wrapper per active monster. Initialize must
 * run before any other method, because the controller lists, the team and the chain are only
 * created there. ApplyBattleSession can then restore a saved session. The canSkillSelect flag,
 * switched by DisableSkillSelect and EnableSkillSelect, decides whether taps on the monster area
 * open skill details. Progress drives the AI only while auto mode is on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Selririx.Framework;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Battle
{

    /// <summary>
    /// 使用者側チームのコントローラークラス.
    /// <para>このスクリプトはバトルシーンに配置されているPlayerTeamオブジェクトにアタッチされています。</para>
    /// </summary>
    public class PlayerTeamController : SelririxMonoBehaviour
    {
        ///<summary>
        ///使用者情報コントロール
        ///</summary>
        public PlayerInformationsController playerInformationsController;

        ///<summary>
        ///使用者チームのライフポイント管理コントロール
        ///</summary>
        public PlayerTeamLifePointController playerTeamLifePointController;

        ///<summary>
        ///状態異常アイコン管理コントロール
        ///</summary>
        public MonsterStatusIconsController monsterStatusIconsController;

        /// <summary>
        /// 所持スキル管理コントローラ
        /// </summary>
        public PlayerAllSkillController playerAllSkillController;

        /// <summary>
        /// The player skill effect board.
        /// </summary>
        public GameObject playerSkillEffectBoard;

        /// <summary>
        /// The enemy skill effect board.
        /// </summary>
        public GameObject enemySkillEffectBoard;

        /// <summary>
        /// Position object.
        /// </summary>
        public GameObject playerTeamEffectPositionObject;

        /// <summary>
        /// Player skill select block object.
        /// </summary>
        public GameObject playerSkillSelectBlockObject;

        ///<summary>
        ///使用するPlayerMonsterオブジェクトのリスト
        ///</summary>
        private List<PlayerMonsterController> playerMonsterControllers;

        ///<summary>
        ///使用者チームのデータ
        ///</summary>
        private PlayerMonsterTeam playerTeam;

        ///<summary>
        /// プレイヤーのエフェクトのプレハブ等を初期化する為に使用
        /// </summary>
        private PlayerTeamBattleEffectController playerTeamBattleEffectController;

        ///<summary>
        ///使用者チームのコンボ数を管理
        ///</summary>
        private ChainSkill chainSkill;

        ///<summary>
        ///全使用者モンスターの AI 群
        ///</summary>
        private List<AutoPlayerMonsterContoller> autoPlayerMonsterControllers;

        ///<summary>
        ///有効になっている場合は AI フラグ
        ///</summary>
        private bool isAutoMode = false;

        /// <summary>
        /// 自由なスキル選択可能かどうか
        /// つまり、スキル発動中（攻撃中・演出中）でキャラをタップしても
        /// スキル内容が表示されないようにするためのフラグ
        /// </summary>
        bool canSkillSelect = false;

        /// <summary>
        /// 外部からスキル発動前にも動作したい場合に自由に挿入できるデリゲート
        /// </summary>
        public System.Action onSelectSkillBefore = delegate()
        {
        };

        /// <summary>
        /// 外部からスキル発動後にも動作したい場合に自由に挿入できるデリゲート
        /// </summary>
        public System.Action onSelectSkillAfter = delegate()
        {
        };

        /// <summary>
        /// 初期化: 画面構成を初期化します.
        /// </summary>
        /// <param name="playerTeam">使用者チームのデータ</param>
        public void Initialize(PlayerMonsterTeam playerTeam, EnemyTeamController enemyTeamController)
        {
            // The list is rebuilt here. After the loop it holds only the slots that got a monster,
            // in the order the children are visited.
            playerMonsterControllers = new List<PlayerMonsterController>();
            //使用者チームのコントローラーを配置
            this.playerTeam = playerTeam;
            var playerMonsters = playerTeam.GetMonsters();
            // Only children that carry a PlayerMonsterController are visited. Each one is paired
            // with playerMonsters[i]. A slot whose index reaches the monster count is deactivated
            // and left out of the list, so with 3 monsters the slots at index 3 and 4 are hidden.
            ForAllChildsWithIndex(
                o => o.GetComponent<PlayerMonsterController>() != null,
                (i, obj) =>
                {
                    var playerMonsterController = obj.GetComponent<PlayerMonsterController>();
                    if (i < playerMonsters.Count)
                    {
                        var playerMonster = playerMonsters[i];
                        playerMonsterController.Initialize(playerAllSkillController, playerMonster);
                        //外部発動
                        playerMonsterController.onSelectSkillBefore += OnSelectSkillBefore;
                        playerMonsterController.onSelectSkillAfter += OnSelectSkillAfter;
                        // A tap on any monster's overlay comes back here so the team can decide
                        // which monster was actually hit.
                        playerMonsterController.onSelectSkillOverlayMonsterArea += OnSelectSkillOverlayMonsterArea;
                        this.playerMonsterControllers.Add(playerMonsterController);
                    }
                    else
                    {
                        playerMonsterController.gameObject.SetActive(false);
                    }
                }
            );
            playerTeamLifePointController.Initialize(playerTeam);
            // The lambda reads this.playerTeam each time the icons refresh, so the icons always
            // show the team's current enabled extra statuses.
            monsterStatusIconsController.Initialize(() => this.playerTeam.GetEnableExtraStatus());

            // An existing PlayerTeamBattleEffectController on this object is reused; one is added
            // only if none is present.
            playerTeamBattleEffectController = GetComponentOrAddComponent<PlayerTeamBattleEffectController>();
            playerTeamBattleEffectController.Initialize(monsterStatusIconsController, playerTeamLifePointController, playerTeamEffectPositionObject, playerTeam);

            // The chain counter is built from the team's chain time bonus and reset. The same
            // instance goes to playerAllSkillController, so ApplyBattleSession and ResetWave
            // change the chain that the skill controller uses.
            chainSkill = new ChainSkill(this.playerTeam.GetChainTimeBonus());
            chainSkill.Reset();
            playerAllSkillController.SetChainSkill(chainSkill);

            autoPlayerMonsterControllers = new List<AutoPlayerMonsterContoller>();
            // One AI wrapper is made per active monster controller, so this list runs parallel to
            // playerMonsterControllers. Hidden slots get no AI.
            this.playerMonsterControllers.ForEach(l =>
            {
                var autoPlayerMonsterController = new AutoPlayerMonsterContoller(l, this, enemyTeamController);
                autoPlayerMonsterControllers.Add(autoPlayerMonsterController);
            });
            // Skill selection is switched on only after all wiring above is done.
            canSkillSelect = true;
        }

        public PlayerTeamBattleEffectController GetEffectController()
        {
            return playerTeamBattleEffectController;
        }

        /// <summary>
        /// 再ゲーム時の演出と選択状態を元に戻す.
        /// </summary>
        /// <param name="monsterActionManager">Monster action manager.</param>
        /// <param name="battleSession">Battle session.</param>
        public void ApplyBattleSession(MonsterActionManager monsterActionManager, BattleSession battleSession)
        {
            // The saved LP is written to the model first, so the bar and later steps read the
            // restored value.
            playerTeam.LifePoint = battleSession.battlePlayerTeamSession.lifePoint;
            this.playerTeamLifePointController.SetCurrentLifePoint(playerTeam.LifePoint);
            var teamExtraStatusSessions = battleSession.battlePlayerTeamSession.extraStatus;
            //デバフはチーム側であるためにモンスターのバフより先に挿入しないといけない.
            List<UniRx.Tuple<Models.Battle.Ability.AbilityParameter, Models.Battle.Ability.AddedExtraStatusAbiliityCommand>> buffs = new List<UniRx.Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>>();
            List<UniRx.Tuple<Models.Battle.Ability.AbilityParameter, Models.Battle.Ability.AddedExtraStatusAbiliityCommand>> debuffs = new List<UniRx.Tuple<AbilityParameter, AddedExtraStatusAbiliityCommand>>();
            teamExtraStatusSessions.ForEach(l =>
            {
                // Each saved team extra status is rebuilt into an AbilityParameter that targets
                // this team. It is then sorted into buffs or debuffs according to its command's
                // ability type.
                var abilityParameter = new Models.Battle.Ability.AbilityParameter();
                abilityParameter.Bonus = new Utils.Rate(l.bonus);
                abilityParameter.Duration = l.effectCount;
                abilityParameter.EffectPattern = l.effectPattern;
                abilityParameter.Element = Models.Elements.GetElement(l.element);
                abilityParameter.IsDefenseThrough = l.isDefenseThrough;
                abilityParameter.Power = l.power;
                abilityParameter.Ability = Models.Entities.SkillParameter.GetAbility(l.ability);
                abilityParameter.Target = Models.Entities.SkillParameter.GetTarget(l.target);
                abilityParameter.TargetObject = GetPlayerTeam();
                var command = new AddedExtraStatusAbiliityCommand(abilityParameter.Ability);
                var tuple = new UniRx.Tuple<Models.Battle.Ability.AbilityParameter, Models.Battle.Ability.AddedExtraStatusAbiliityCommand>(abilityParameter, command);
                if (command.GetAbilityType() == AbilityType.Buff)
                {
                    buffs.Add(tuple);
                }
                else
                {
                    debuffs.Add(tuple);
                }
            });
            // All debuffs are executed before any buff, whatever order they were saved in. Execute
            // gets null as its first argument.
            debuffs.ForEach(l =>
            {
                l.Item2.Execute(null, l.Item1);
            });
            buffs.ForEach(l =>
            {
                l.Item2.Execute(null, l.Item1);
            });
            //プレイヤーチームの端末起動時からのプレイヤーに付与されていた効果.
            GetPlayerTeam().GetEnableExtraStatus().ForEach(l =>
            {
                // Only logs the effect count of each status now on the team; nothing is changed.
                Debug.Log("GetPlayerTeam ExtraStatus ---- " + l.EffectCount);
            });
            //モンスターのステータス効果.
            ListExtensions.ZipWithIndex(playerMonsterControllers).ForEach(l =>
            {
                var playerMonsterController = l.Item1;
                int index = l.Item2;
                // Saved monster sessions 1 to 5 are matched to controllers by list position. A
                // controller at index 5 or above receives no session.
                if (index == 0)
                {
                    playerMonsterController.ApplyBattleSession(monsterActionManager, battleSession, battleSession.battlePlayerMonsterSession1, playerTeam);
                }
                else if (index == 1)
                {
                    playerMonsterController.ApplyBattleSession(monsterActionManager, battleSession, battleSession.battlePlayerMonsterSession2, playerTeam);
                }
                else if (index == 2)
                {
                    playerMonsterController.ApplyBattleSession(monsterActionManager, battleSession, battleSession.battlePlayerMonsterSession3, playerTeam);
                }
                else if (index == 3)
                {
                    playerMonsterController.ApplyBattleSession(monsterActionManager, battleSession, battleSession.battlePlayerMonsterSession4, playerTeam);
                }
                else if (index == 4)
                {
                    playerMonsterController.ApplyBattleSession(monsterActionManager, battleSession, battleSession.battlePlayerMonsterSession5, playerTeam);
                }
            });
            // Icons are refreshed once, after both team and monster statuses are restored.
            monsterStatusIconsController.RefreshIcons();
            //コンボ.
            bool isChain = battleSession.battlePlayerTeamSession.currentChain > 0;
            // The chain is restored only when the saved chain is above zero. In that case the
            // chain is registered with the action manager, and each ChargeSkillTimeLimit progress
            // is set from the saved rest chain time.
            if (isChain)
            {
                chainSkill.SetChain(battleSession.battlePlayerTeamSession.currentChain);
                monsterActionManager.AddActionObject<ChainSkill>(chainSkill);
                monsterActionManager.FindProgressByActionObjectType(ActionObjectType.ChargeSkillTimeLimit)
                                  .ForEach(l =>
                                  {
                                      l.SetCurrentSpeed(battleSession.battlePlayerTeamSession.restChainTime);
                                  });
            }
            //モンスターのリキャスト時間.
            playerMonsterControllers.ForEach(l =>
            {
                // Recast display is refreshed last, after monster sessions have been applied.
                l.OnChangeRecast();
            });
        }

        /// <summary>
        /// Spreads the monsters evenly from the top of the camera view downwards. It needs at least
        /// one controller, because index 0 gives the monster height. For example, orthographicSize
        /// 5 makes the view 10 units high. With a monster 2 units high and 5 monsters the gap is
        /// (10 - 2) / 4 = 2, so the Y values are 5, 3, 1, -1 and -3. Math.Max keeps the divisor at
        /// 1 when there is a single monster.
        /// </summary>
        private void FitPlayersPositionYToScreenHeight()
        {
            var playerMonsterController1 = playerMonsterControllers[0];
            var playerMonsterHeight = playerMonsterController1.rectTransform.sizeDelta.y * playerMonsterController1.transform.lossyScale.y;
            var cameraRect = Camera.main.orthographicSize * 2;
            var distancePositionY = ((float)(cameraRect - playerMonsterHeight) / (float)Math.Max(1, playerMonsterControllers.Count - 1));
            var positionY = ((float)cameraRect) / 2;
            playerMonsterControllers.ForEach(player =>
            {
                player.SetPositionY(positionY);
                positionY = positionY - distancePositionY;
            });
        }

        /// <summary>
        /// モンスターのコントローラーを取得
        /// </summary>
        /// <returns>The player monster controller.</returns>
        /// <param name="playerMonster">Player monster.</param>
        public PlayerMonsterController GetPlayerMonsterController(BattleMonster playerMonster)
        {
            // Returns null when no controller's monster matches; monsters are compared with ==.
            return playerMonsterControllers.Find(c => c.GetMonster() == playerMonster);
        }

        /// <summary>
        /// プレイヤーチームのコントローラーを取得
        /// </summary>
        /// <returns>The player monster controllers.</returns>
        public List<PlayerMonsterController> GetPlayerMonsterControllers()
        {
            // Returns the live list itself, so callers see and share later changes.
            return playerMonsterControllers;
        }

        /// <summary>
        /// プレイヤーのモンスターのスキル詳細
        /// </summary>
        /// <param name="caller">Caller.</param>
        /// <param name="viewportPointSelected">Viewport point selected.</param>
        /// <param name="callerCanTap">Caller can tap.</param>
        public void OnSelectSkillOverlayMonsterArea(PlayerMonsterController caller, Vector3 viewportPointSelected, bool callerCanTap = false)
        {
            // The tap point is turned from viewport into screen coordinates with the main camera.
            // The first controller whose rect contains it is the one tapped.
            var screenPointSelected = Camera.main.ViewportToScreenPoint(viewportPointSelected);

            var controller = playerMonsterControllers.Find(
                c => c.ContainsInRect(screenPointSelected)
            );

            if (controller == null)
            {
                return;
            }

            // The hit test runs first, but while selection is disabled nothing is opened.
            if (!canSkillSelect)
            {
                return;
            }

            // A monster different from the caller is always tapped. The caller itself is tapped
            // only when callerCanTap is true.
            if (callerCanTap || controller != caller)
            {
                controller.OnTap();
            }
        }

        /// <summary>
        /// プレイヤーのモンスターのスキル詳細を閉じる
        /// </summary>
        public void CloseSkillOverlay()
        {
            playerMonsterControllers.ForEach(
                c => c.CloseSkillOverlay()
            );
        }

        /// <summary>
        /// プレイヤーのスキル選択をできるか不可能
        /// </summary>
        public void DisableSkillSelect()
        {
            // The flag is cleared before overlays close and mouse input is blocked on every
            // monster, so a tap arriving during this sequence is ignored.
            canSkillSelect = false;
            CloseSkillOverlay();
            //!!!!!!!!!!!!!!!!!!!!Button OFF!!!!!!!!!!!!!!!!!!!
            playerMonsterControllers.ForEach(l =>
            {
                l.ForbidMouseDown();
            });
        }

        /// <summary>
        /// プレイヤーのスキル選択をできるになる
        /// </summary>
        public void EnableSkillSelect()
        {
            // Re-enables taps and mouse input only; overlays closed earlier stay closed.
            canSkillSelect = true;
            //!!!!!!!!!!!!!!!!!!!!Button ON!!!!!!!!!!!!!!!!!!!
            playerMonsterControllers.ForEach(l =>
            {
                l.EnableMouseDown();
            });
        }

        /// <summary>
        /// ステータスアイコンを更新
        /// </summary>
        void RefreshMonsterStatusIcons()
        {
            monsterStatusIconsController.RefreshIcons();
        }

        /// <summary>
        /// ステータスが変わった可能性がある場合にアイコンを更新する.
        /// </summary>
        public void OnMayChangeStatus()
        {
            RefreshMonsterStatusIcons();
        }

        public PlayerTeamLifePointController GetPlayerTeamLifePointController()
        {
            return playerTeamLifePointController;
        }

        /// <summary>
        /// プレイヤー情報
        /// </summary>
        /// <returns>The player informations controller.</returns>
        public PlayerInformationsController GetPlayerInformationsController()
        {
            return playerInformationsController;
        }

        /// <summary>
        /// インポータントイベントのコンティニュ時.
        /// </summary>
        public void OnContinue()
        {
            // The team model handles the continue first. The LP bar is then re-initialized from
            // the updated model, and every skill indicator refreshes its active points.
            playerTeam.OnContinue();
            playerTeamLifePointController.Initialize(playerTeam);
            playerMonsterControllers.ForEach(m => m.playerMonsterSkillIndicatorController.OnChangeActivePoint());
        }

        /// <summary>
        /// Show player team.
        /// </summary>
        public IEnumerator Appear()
        {
            // Appear and Disappear switch the whole team object, then yield one frame so callers
            // can wait on them as coroutines.
            gameObject.SetActive(true);
            yield return null;
        }

        /// <summary>
        /// Hide player team.
        /// </summary>
        public IEnumerator Disappear()
        {
            gameObject.SetActive(false);
            yield return null;
        }

        /// <summary>
        /// チームのウェーブ終了時
        /// </summary>
        public void OnFinishWave()
        {
            // At the end of a wave every monster's skill lamps are switched off.
            playerMonsterControllers.ForEach(c => c.ChantOffSkillLamps());
        }

        private void OnSelectSkillBefore()
        {
            // These private handlers exist so the delegate fields are read when the event fires,
            // not when it is subscribed.
            onSelectSkillBefore();
        }

        private void OnSelectSkillAfter()
        {
            onSelectSkillAfter();
        }

        public PlayerMonsterTeam GetPlayerTeam()
        {
            return playerTeam;
        }

        /// <summary>
        /// 使用者のAIの実行と停止の切り替わる
        /// </summary>
        /// <param name="autoMode">もし<c>true</c>の場合はAIの実行と選択のブロックに表示に変更</param>
        public void OnChangeAutoMode(bool autoMode)
        {
            // The flag is passed to every AI wrapper. The block object is shown in auto mode and
            // hidden otherwise.
            this.isAutoMode = autoMode;
            autoPlayerMonsterControllers.ForEach(l => l.SetAutoMode(isAutoMode));
            if (isAutoMode)
            {
                playerSkillSelectBlockObject.SetActive(true);
            }
            else
            {
                playerSkillSelectBlockObject.SetActive(false);
            }
        }

        /// <summary>
        ///  AIで使用者チームの動き
        /// </summary>
        public void Progress()
        {
            // In auto mode, categories are tried in a fixed priority order: dispel debuff, heal,
            // dispel buff, buff, debuff and attack. Within a category, Exists stops at the first
            // AI returning true, and || skips every later category once one returns true. The
            // result is only logged.
            if (isAutoMode)
            {
                var action = autoPlayerMonsterControllers.Exists(l => l.ThinkDispelDebuff())
                             || autoPlayerMonsterControllers.Exists(l => l.ThinkHeal())
                                 || autoPlayerMonsterControllers.Exists(l => l.ThinkDispelBuff())
                                 || autoPlayerMonsterControllers.Exists(l => l.ThinkBuff())
                                 || autoPlayerMonsterControllers.Exists(l => l.ThinkDebuff())
                                 || autoPlayerMonsterControllers.Exists(l => l.ThinkAttack());
                Debug.Log("!!!!!!!!!!!!!!!!!!!DoAction!!!!!!!!!!!!!!!!!!! -- " + action);
            }
        }

        /// <summary>
        /// コンボリセット
        /// </summary>
        public void ResetWave()
        {
            // Resets the chain instance shared with the skill controller.
            chainSkill.Reset();
        }
    }
}
