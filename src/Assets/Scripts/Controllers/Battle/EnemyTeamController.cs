/*
 * Runs the enemy side of a battle scene. Initialize instantiates the layout prefab for the enemy
 * count, collects the EnemyMonsterController instances it creates, wires their selection, skill
 * and drop events back here, and builds the team's EnemyTeamBattleEffectController.
 * ApplyBattleSession then restores monster state from a saved session, and Encount plays the entry
 * animation. The selection handlers keep the EnemyMonsterTeam's normal and skill targets in step
 * with which monster is highlighted, clearing every other monster's mark. Initialize must run
 * first, since nearly every other method reads the controller list it fills.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils.Converters;
using Selririx.Moefan.Views.Battle;
using Selririx.Moefan.Views.Battle.Layouts;
using Selririx.Moefan.Views.Common;
using Selririx.Moefan.Views.Common.Texts;

using Selririx.Logging;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyTeamController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Starts as an empty delegate, so OnCommitSelectingSkillTargetEnemy can invoke it with no
        /// subscribers. The event accessors below add and remove handlers on this field.
        /// </summary>
        Action<BattleMonster> onCommitSelectingSkillTargetCallback = delegate( BattleMonster em ) { };
        public GameObject effectPositionObject;
        /// <summary>
        /// Extra wait, in seconds, after the last monster's encounter effect has started.
        /// </summary>
        public float enemyTeamEncountEffectSecond = 1f;

        EnemyTeamBattleEffectController enemyTeamBattleEffectController;

        /// <summary>
        /// Null means no explicit target is chosen. These fields are set and cleared only by the
        /// selection handlers below.
        /// </summary>
        BattleMonster selectedNormalTargetMonster;
        BattleMonster selectedSkillTargetMonster;

        EnemyMonsterTeam enemyTeam;

        List<EnemyMonsterController> enemyMonsterControllers;

        /// <summary>
        /// Layout from the previous Initialize. It is deactivated, not destroyed, when the team is
        /// initialized again.
        /// </summary>
        EnemyTeamLayoutController currentEnemyTeamLayoutController;
        BattleTreasureContainer treasureContainer;

        public event Action<BattleMonster> onCommitSelectingSkillTarget
        {
            add { this.onCommitSelectingSkillTargetCallback += value; }
            remove { this.onCommitSelectingSkillTargetCallback -= value; }
        }

        public void Start()
        {
        }

        public void Initialize( EnemyMonsterTeam enemyTeam, int enemyCount, BattleTreasureContainer treasureContainer )
        {
            // Re-initializing hides the old layout before a new one is instantiated alongside it.
            if( currentEnemyTeamLayoutController != null )
            {
                currentEnemyTeamLayoutController.gameObject.SetActive(false);
            }
            this.treasureContainer = treasureContainer;
            this.enemyTeam = enemyTeam;
			
            var enemies = enemyTeam.GetMonsters();

            // The prefab is chosen by enemyCount, not by the number of monsters. The layout itself
            // fills slots only up to the monster count.
            GameObject enemyLayoutPrefab =
                SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadEnemyLayout(enemyCount);
            GameObject instantiated = InstantiateAsChild (enemyLayoutPrefab);
            instantiated.SetActive (true);
            instantiated.transform.SetParent (transform, false);

            currentEnemyTeamLayoutController =
                instantiated.GetComponent<EnemyTeamLayoutController> ();
            currentEnemyTeamLayoutController.Initialize(enemyTeam);
            // Moves the layout to the first sibling position, so under Unity's UI draw order it
            // renders beneath this object's other children.
            currentEnemyTeamLayoutController.gameObject.transform.SetAsFirstSibling();
            this.enemyMonsterControllers = currentEnemyTeamLayoutController.GetEnemyMonsterControllers();
            
            var enemyBattleEffectControllers = new List<EnemyBattleEffectController>();
            foreach( EnemyMonsterController controller in enemyMonsterControllers ) {
                
                // Every controller reports selection, commit, skill-use and treasure-drop events
                // to this object. A freshly instantiated layout has fresh controllers, so handlers
                // are not added twice to the same controller.
                controller.onSelectNormalTarget += new Action<BattleMonster> (OnSelectNormatTargetEnemyAfter);
                controller.onRemoveNormalTarget += OnRemoveNormalTargetEnemyAfter;

                controller.onSelectSkillTarget += OnSelectSkillTargetEnemyAfter;
                controller.onRemoveSkillTarget += OnRemoveSkillTargetEnemyAfter;

                controller.onCommitSelectingSkillTarget += OnCommitSelectingSkillTargetEnemy;

                controller.onUseSkillBefore += OnUseSkillBefore;
                controller.onUseSkillAfter += OnUseSkillAfter;
                controller.AddOnDropTreasure( OnDropTreasure );
                
                // Effect controllers are collected in the same order as enemyMonsterControllers.
                enemyBattleEffectControllers.Add( controller.GetEffectController() );
            }

            // Each enemy receives the full team list, itself included.
            foreach( EnemyBattleMonster monster in enemies ){
                monster.SetOtherMonsters( enemies );
            }

            // Starts with no monster marked as a normal or skill target.
            RemoveAllSelection();

            // Reuses the component on this object if it exists, so repeated Initialize calls
            // re-point one effect controller instead of stacking new ones.
            enemyTeamBattleEffectController = GetComponentOrAddComponent<EnemyTeamBattleEffectController>();
            enemyTeamBattleEffectController.Initialize(this, enemyBattleEffectControllers, effectPositionObject );
        }

        public void ApplyBattleSession( MonsterActionManager monsterActionManager, BattleSession battleSession ){

            // Matches each controller to a session entry whose priority equals the monster's
            // enemyPriority, taking the first match. A monster with no entry is set to zero life
            // points and its game objects are destroyed. For example, with sessions for priorities
            // 1 and 2, a monster with priority 3 is removed from view.
            enemyMonsterControllers.ForEach( delegate( EnemyMonsterController l ) {

                var enemyMonsterSession = battleSession.battleEnemyMonsterSessions.FindOption(
                    ( BattleEnemyMonsterSession s ) => l.GetMonster().enemyPriority == s.priority );

                if( enemyMonsterSession.IsDefined() ){
                    var monsterSession = enemyMonsterSession.Get();
                    l.ApplyBattleSession( monsterActionManager, battleSession, monsterSession );
                } else {
                    l.GetMonster().SetLifePoint( 0 );
                    l.HideGameObjects( /*destroy=*/true);
                }
            } );
        }

        /// <summary>
        /// Drops reported by any enemy monster are collected in the container passed to Initialize.
        /// </summary>
        void OnDropTreasure( QuestMonsterDrop drop ){
            treasureContainer.AddDrop( drop );
        }

        /// <summary>
        /// Staggers the monsters by 0.1 s each, then waits enemyTeamEncountEffectSecond. With four
        /// monsters and the default of 1 s, the coroutine takes about 1.4 s.
        /// </summary>
        public IEnumerator Encount(){

            foreach( EnemyMonsterController v in enemyMonsterControllers ) {
                v.DoEncountEffect();
                yield return new WaitForSeconds(0.1f);
            }

            // MonsterShowBaseクリップの再生時間を考えると、4枚画像が揃う時間分待たないといけない
            yield return new WaitForSeconds( enemyTeamEncountEffectSecond );
        }

        public void ActivateNormalTargetIcons(){
            enemyMonsterControllers.ForEach( delegate( EnemyMonsterController c ){
                c.ActivateNormalTargetIcon();
            });
        }
        public void DeactivateNormalTargetIcons(){
            enemyMonsterControllers.ForEach( delegate( EnemyMonsterController c ){
                c.DeactivateNormalTargetIcon();
            });
        }

        public void ShowSkillTargetIcons(UserSkill skill, BattleMonster playerMonster){
            enemyMonsterControllers.ForEach( delegate( EnemyMonsterController c ){
                c.ShowSkillTargetIcon(skill, playerMonster);
            });
        }

        public void HideSkillTargetIcons(){
            enemyMonsterControllers.ForEach( delegate( EnemyMonsterController c ){
                c.HideSkillTargetIcon();
            });
        }

        void RemoveAllSelection(){
            enemyMonsterControllers.ForEach( delegate( EnemyMonsterController e ){
                e.OnRemoveAllTargetAfter();
            } );
        }

        /// <summary>
        /// Taps that hit no monster's rect are ignored.
        /// </summary>
        public void OnSelectSkillOverlayMonsterArea( Vector3 viewportPointSelected ){
            var cam = Camera.main;
            Option<EnemyMonsterController> foundController = FindEnemyMonsterContainsInRect( viewportPointSelected, cam );
            if( foundController.IsDefined() ){
                foundController.Get().OnTapAsSelectingSkillTarget();
            }
        }

        /// <summary>
        /// Converts the viewport point to screen space and returns the first controller whose rect
        /// contains it, or an empty Option. A null camera falls back to Camera.main.
        /// </summary>
        public Option<EnemyMonsterController> FindEnemyMonsterContainsInRect( Vector3 viewportPoint, Camera cam = null )
        {
            cam = cam ?? Camera.main;
            var screenPointSelected = cam.ViewportToScreenPoint( viewportPoint );
            return enemyMonsterControllers.FindOption(c => c.ContainsInRect( screenPointSelected, cam ));
        }

        /// <summary>
        /// Records the choice, pushes it to the team model, then clears the normal-target mark on
        /// every controller showing a different monster.
        /// </summary>
        public void OnSelectNormatTargetEnemyAfter(BattleMonster monster){
            this.selectedNormalTargetMonster = monster;
            this.enemyTeam.SetNormalTarget(this.selectedNormalTargetMonster);
            enemyMonsterControllers.ForEach( delegate( EnemyMonsterController e ){
                if (e.enemyMonster != this.selectedNormalTargetMonster)
                {
                    e.OnRemoveNormalTargetAfter();
                }
            } );
        }

        /// <summary>
        /// With no explicit choice, the team model is told to pick any normal target, and every
        /// controller's mark is cleared, the removed one included.
        /// </summary>
        public void OnRemoveNormalTargetEnemyAfter(BattleMonster monster){
            this.selectedNormalTargetMonster = null;
            enemyTeam.SetAnyNormalTarget();
            enemyMonsterControllers.ForEach( delegate( EnemyMonsterController e ){
                e.OnRemoveNormalTargetAfter();
            } );
        }

        /// <summary>
        /// Mirrors OnSelectNormatTargetEnemyAfter, but for the skill target.
        /// </summary>
        public void OnSelectSkillTargetEnemyAfter(BattleMonster monster){
            this.selectedSkillTargetMonster = monster;
            this.enemyTeam.SetSkillTarget(this.selectedSkillTargetMonster);
            enemyMonsterControllers.ForEach( delegate( EnemyMonsterController e ){
                if (e.enemyMonster != this.selectedSkillTargetMonster)
                {
                    e.OnRemoveSkillTargetAfter();
                }
            } );
        }

        /// <summary>
        /// Mirrors OnRemoveNormalTargetEnemyAfter, but for the skill target.
        /// </summary>
        public void OnRemoveSkillTargetEnemyAfter(BattleMonster monster){
            this.selectedSkillTargetMonster = null;
            enemyTeam.SetAnySkillTarget();
            enemyMonsterControllers.ForEach( delegate( EnemyMonsterController e ){
                e.OnRemoveSkillTargetAfter();
            } );
        }

        /// <summary>
        /// Forwards a confirmed skill target to the subscribers of onCommitSelectingSkillTarget.
        /// </summary>
        public void OnCommitSelectingSkillTargetEnemy(BattleMonster monster){
            this.onCommitSelectingSkillTargetCallback(monster);
        }

        /// <summary>
        /// Linear search by reference equality that returns the first controller showing the
        /// monster, or null if none does.
        /// </summary>
        public EnemyMonsterController GetEnemyMonsterController( BattleMonster monster ){
            foreach( EnemyMonsterController e in enemyMonsterControllers ){
                if (e.enemyMonster == monster){
                    return e;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the live list, so callers that change it change this object's view of the team.
        /// </summary>
        public List<EnemyMonsterController> GetEnemyMonsterControllers(){
            return enemyMonsterControllers;
        }

        public void OnUseSkillBefore( bool isEnemySide ){
            if( isEnemySide ){
            }
        }
        public void OnUseSkillAfter( bool isEnemySide ){
            if( isEnemySide ){
            }
        }

        void RefreshMonsterStatusIcons(){
            enemyMonsterControllers.ForEach( c => c.RefreshMonsterStatusIcons() );
        }

        /// <summary>
        /// Called through EnemyTeamBattleEffectController when an effect may have changed a status.
        /// </summary>
        public void OnMayChangeStatus(){
            RefreshMonsterStatusIcons();
        }

        /// <summary>
        /// Toggles the whole enemy side on, then yields once so callers resume on the next frame.
        /// </summary>
        public IEnumerator Appear(){
            gameObject.SetActive(true);
            yield return null;
        }

        /// <summary>
        /// Toggles the whole enemy side off, then yields once in the same way as Appear.
        /// </summary>
        public IEnumerator Disappear(){
            gameObject.SetActive(false);
            yield return null;
        }

        public EnemyTeamBattleEffectController GetEffectController(){
            return enemyTeamBattleEffectController;
        }

        public EnemyMonsterTeam GetEnemyTeam(){
            return enemyTeam;
        }

        /// <summary>
        /// A target that has died reads as no target. The stored field itself is left as it is.
        /// </summary>
        public BattleMonster GetSelectedNormalTargetMonster()
        {
            if (this.selectedNormalTargetMonster != null && this.selectedNormalTargetMonster.IsAlive()){
                return this.selectedNormalTargetMonster;
            }
            return null;
        }
    }
}
