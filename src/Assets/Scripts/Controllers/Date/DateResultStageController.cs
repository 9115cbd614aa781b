/*
 * Shows the outcome of a finished date by loading the stored finish result once, deleting it from
 * storage, preparing the talk, gauges and treasure cells, and then playing a chained run of
 * animations and popups. Start fades in and goes back to the date top scene if no result is
 * stored; otherwise it runs Initialize and, after a one-second wait, Render. Render chains
 * callbacks so that each stage starts only when the one before it reports completion: result text,
 * talk balloon, gold counter, experience gauge, love experience gauge, treasure openings, quest
 * point popup, then love level and bonus popups. When that chain ends, isDateEnd is set, and the
 * next mouse press loads the date top scene.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Enums;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.TreasureCell;
using UnityEngine;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using System.ComponentModel;
using System.Collections;
using Selririx.Moefan.Views.UI.PopupWindow;
using JsonFx.Json;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Date {
    #region DateResultStageController
    public class DateResultStageController : SelririxMonoBehaviour
    {
        public CharacterTalkBalloonController characterTalkBalloonController;
        public CounterController goldCounterController;
        public MonsterExpGaugeController monsterExpGaugeController;
        public MonsterLoveExpGaugeController monsterLoveExpGaugeController;

        public GameObject levelUpEffect;
        public Vector3 levelUpEffectPosition;
        public Vector3 loveLevelUpEffectPosition;
        public GameObject uiEffectContainer;

        public Text levelText;
        public Text loveLevelText;

        public GameObject resultGreatTextPrefab;
        public GameObject resultGoodTextPrefab;

        public GameObject treasureCellPrefab;
        public GameObject treasureCellContainer;

        public GameObject loveLevelBonusPopupWindowPrefab;
        public GameObject skillHeartBonusPopupWindowPrefab;
        public GameObject stoneBonusPopupWindowPrefab;
        public GameObject questPointGetPopupWindowPrefab;

        /// <summary>
        /// Set only at the end of the popup chain, either when the love level did not rise or after
        /// the last bonus popup; OnGUI reads it so that leaving the scene by click is possible only
        /// then.
        /// </summary>
        bool isDateEnd;

        DateFinishResultDao dateFinishResultDao;
        MonsterParameterDao monsterParameterDao;
        DateFinishResult dateFinishResult;
        DateResultTalk dateResultTalk;
        /// <summary>
        /// Chosen in InitializeScenario to match a Good or Great result; Render instantiates it, so
        /// it must be set before Render runs.
        /// </summary>
        GameObject resultTextPrefab;
        /// <summary>
        /// Filled in InitializeTreasures in the order of treasureUserMonsters, and
        /// OpenTreasuresCoroutine opens the cells in that same order.
        /// </summary>
        List<TreasureCellController> treasureCellControllers;
        /// <summary>
        /// World-space x offset added to the x of the camera's top-right viewport corner when
        /// placing the end point of the result text animation.
        /// </summary>
        readonly float resultTextPosDiffX = -1.3f;

        /// <summary>
        /// Wrapped states of the monster before and after the date, built in Initialize; the gauges
        /// and the bonus popups work from both states.
        /// </summary>
        WrappedUserMonster beforeUserMonster;
        WrappedUserMonster afterUserMonster;

        /// <summary>
        /// Target type for the scenario JSON read in InitializeScenario; its fields are filled by
        /// name from that JSON.
        /// </summary>
        public class DateResultTalk
        {
            public string timeLine;
            public string talk;
            public string voice;
        }

        /// <summary>
        /// The DAOs are created here so that they exist before Start loads the result and
        /// Initialize looks up monster parameters.
        /// </summary>
        void Awake()
        {
            dateFinishResultDao = new DateFinishResultDao();
            monsterParameterDao = new MonsterParameterDao();
        }

        IEnumerator Start()
        {
            GlobalMenuManager.Instance.FadeIn(1f);
            AudioManager.Stop(false);

            // With no stored result, the scene returns to date top and stops before any code that
            // reads dateFinishResult can run.
            Option<DateFinishResult> dateFinishResultOption = dateFinishResultDao.Load();
            if (!dateFinishResultOption.IsDefined())
            {
                SceneManager.Instance.Load(SceneNames.DateTop);

                yield break;
            }
            dateFinishResult = dateFinishResultOption.Get();
            // Deleting the result right after loading means a second visit to this scene finds
            // nothing and goes back to date top instead of replaying the same result.
            dateFinishResultDao.Delete();

            Initialize();

            // Render starts one second after Initialize, the same length as the fade-in called
            // above.
            yield return new WaitForSeconds(1f);

            Render();
        }

        void Initialize()
        {
            // The wrapped monsters are built first because InitializeResultData and the gauge
            // controllers read them.
            beforeUserMonster = CreateWrappedUserMonster(dateFinishResult.beforeUserMonster);
            afterUserMonster = CreateWrappedUserMonster(dateFinishResult.afterUserMonster);

            InitializeScenario();
            InitializeEmote();
            InitializeResultData();
            InitializeTreasures();
        }

        void InitializeScenario()
        {
            long monsterImageId = dateFinishResult.beforeUserMonster.monster.GetImageId();
            // Stores the id of the dated monster under a key meant for the home greeting, so it
            // outlives this scene.
            MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.HomeGreetingUserMonsterIdFromResult, dateFinishResult.beforeUserMonster.id);
            string json = string.Empty;
            // Only Good and Great are handled; any other result throws, so the scene never reaches
            // Render with resultTextPrefab left unset.
            switch (dateFinishResult.GetResult())
            {
                case DateFinishResult.Result.Good:
                    json = MonsterResourceManager.Instance.ReadDateResultGoodScenario(monsterImageId);
                    resultTextPrefab = resultGoodTextPrefab;
                    break;
                case DateFinishResult.Result.Great:
                    json = MonsterResourceManager.Instance.ReadDateResultGreatScenario(monsterImageId);
                    resultTextPrefab = resultGreatTextPrefab;
                    break;
                default:
                    throw new InvalidOperationException();
            }
            // The deserialized talk is held until DateResultScenarioTalk shows it once the result
            // text animation is done.
            dateResultTalk = JsonReader.Deserialize<DateResultTalk>(json);
        }

        void InitializeEmote()
        {
            characterTalkBalloonController.SetCharacterEmote(dateFinishResult.beforeUserMonster.monster.GetImageId(), false);
        }

        void InitializeResultData()
        {
            // Shows the starting level; the gauges receive both states so that they can later
            // animate from before to after.
            levelText.text = GetLevelText(beforeUserMonster.UserMonster.level, beforeUserMonster.IsLevelMax());
            monsterExpGaugeController.Initialize(beforeUserMonster, afterUserMonster);

            loveLevelText.text = GetLoveLevelText(beforeUserMonster.UserMonster.currentLoveLevel.level);
            monsterLoveExpGaugeController.Initialize(beforeUserMonster, afterUserMonster);
        }

        void InitializeTreasures()
        {
            treasureCellControllers = new List<TreasureCellController>();
            foreach(GotUserMonster gotUserMonster in dateFinishResult.treasureUserMonsters)
            {
                Monster monster = gotUserMonster.monster.monster;
                // GetOrException throws when a treasure monster has no parameter entry, which
                // stops initialization before any later cells are built.
                MonsterParameter monsterParameter = monsterParameterDao.FindBy(monster).GetOrException();
                WrappedUserMonster wrappedUserMonster = new WrappedUserMonster(gotUserMonster.monster, monsterParameter);
                GameObject treasureCell = Instantiate<GameObject>(treasureCellPrefab);
                treasureCellContainer.AppendChild(treasureCell);
                TreasureCellController treasureCellController = treasureCell.GetComponent<TreasureCellController>();
                // isFirst is passed on so that the cell can treat a first-time get differently.
                treasureCellController.Initialize(wrappedUserMonster, gotUserMonster.isFirst);
                treasureCellControllers.Add(treasureCellController);
            }
        }

        void Render()
        {
            AudioClip dateFinishMe = AudioResourceManager.Instance.ReadME(MEKey.DateFinish);
            AudioManager.PlayForSE(dateFinishMe);

            GameObject resultTextObj = InstantiateAsChild(resultTextPrefab, resultTextPrefab.transform.position, resultTextPrefab.transform.rotation);
            TextFx.LegacyContent.EffectManager effectManager = resultTextObj.GetComponent<TextFx.LegacyContent.EffectManager>();

            // ViewportToWorldPoint at viewport (1,1) gives the world x of the camera's right edge;
            // adding resultTextPosDiffX (-1.3) places the text's end point, so a right edge at x 5
            // gives an end x of 3.7.
            float imageWidthCenterPosX = Camera.main.ViewportToWorldPoint(Vector2.one).x;
            // Only the first action of the first animation is changed, and because Vector3.right
            // is scaled, its y and z become 0.
            effectManager.GetAnimation(0).GetAction(0).m_end_pos.Values[0] = Vector3.right * (imageWidthCenterPosX + resultTextPosDiffX);
            // Each nested delegate starts the next stage only when the one before it finishes, and
            // the talk balloon is shown at the same time the gold counter starts.
            effectManager.PlayAnimation(delegate ()
            {
                DateResultScenarioTalk();
                RenderResultGauge(delegate
                {
                    RenderOpenTreasures(delegate
                    {
                        RenderQuestPointBonus(RenderLoveLevelUpBonus);
                    });
                });
            });
        }

        /// <summary>
        /// The gauge sequence begins with gold, which goes on to experience and then to love
        /// experience before calling callback.
        /// </summary>
        void RenderResultGauge(System.Action callback = null)
        {
            RenderGoldGauge(callback);
        }

        void RenderGoldGauge(System.Action callback = null)
        {
            // Counts the gold earned up with a 0.5 duration argument; the handler below moves on
            // to the experience gauge.
            goldCounterController.AddNum(dateFinishResult.gotGold, 0.5f);
            // The handler ignores its three long arguments and only starts the experience gauge,
            // passing callback along.
            goldCounterController.onAddNumAfter += delegate (long s, long d, long f)
            {
                RenderExpGauge(callback);
            };
        }

        void RenderExpGauge(System.Action callback = null)
        {
            // A looping count-up sound plays for the whole gauge run and is stopped in the
            // completion delegate.
            AudioManager.PlayForLoopSE(AudioResourceManager.Instance.ReadSE(SEKey.BattleResultCountUpExp));
            // Progress receives a 1f argument, a remaining-experience delegate that does nothing
            // here, a level-up delegate and a completion delegate.
            monsterExpGaugeController.Progress(1f, delegate (long remainExp)
            {
            }, delegate (WrappedUserMonster levelUserMonster, bool isMaxLevel)
            {
                // Every level-up spawns an effect at levelUpEffectPosition under uiEffectContainer
                // and updates levelText, which shows MAX once isMaxLevel is true.
                GameObject levelUpEffectObj = Instantiate(levelUpEffect, levelUpEffectPosition, transform.rotation) as GameObject;
                uiEffectContainer.AppendChild(levelUpEffectObj);

                levelText.text = GetLevelText(levelUserMonster.GetCurrentLevel().level, isMaxLevel);
            }, delegate
            {
                // The loop sound is stopped before the love gauge starts its own loop.
                AudioManager.StopLoopedSE();
                RenderLoveExpGauge(callback);
            });
        }

        void RenderLoveExpGauge(System.Action callback = null)
        {
            AudioManager.PlayForLoopSE(AudioResourceManager.Instance.ReadSE(SEKey.BattleResultCountUpExp));
            // Follows the same pattern as the experience gauge, but the level-up delegate receives
            // an int love level and the effect appears at loveLevelUpEffectPosition.
            monsterLoveExpGaugeController.Progress(1f, delegate (long remainExp)
            {
            }, delegate (int level, bool isMaxLevel)
            {
                GameObject levelUpEffectObj = Instantiate(levelUpEffect, loveLevelUpEffectPosition, transform.rotation) as GameObject;
                uiEffectContainer.AppendChild(levelUpEffectObj);

                loveLevelText.text = GetLoveLevelText(level);
            }, delegate
            {
                AudioManager.StopLoopedSE();
                // callback is optional here, and with null the chain ends at this point.
                if (callback != null) callback();
            });
        }

        void RenderOpenTreasures(System.Action callback)
        {
            StartCoroutine(OpenTreasuresCoroutine(callback));
        }

        /// <summary>
        /// Opens the cells one at a time: wait is raised before Open, lowered by its callback and
        /// checked once per frame; with no cells, callback runs at once.
        /// </summary>
        IEnumerator OpenTreasuresCoroutine(System.Action callback)
        {
            bool wait = false;
            foreach(TreasureCellController cellController in treasureCellControllers)
            {
                wait = true;
                cellController.Open(delegate ()
                {
                    wait = false;
                });
                while (wait)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            // callback is called without a null check, and Render always supplies one.
            callback();

        }

        void RenderQuestPointBonus(System.Action callback)
        {
            // The quest point popup is shown only for a positive treasureQuestPoint; for zero or
            // less, the chain goes straight on.
            if (dateFinishResult.treasureQuestPoint > 0)
            {
                PopupWindowView popupWindow = GlobalMenuManager.Instance.OpenPopupWindow();
                popupWindow.Initialize("魔力獲得", delegate (PopupWindowView controller)
                 {
                     GameObject questPointGetPopup = GameObject.Instantiate<GameObject>(questPointGetPopupWindowPrefab);
                     PopupWindowQuestPointGet questPointGetController = questPointGetPopup.GetComponent<PopupWindowQuestPointGet>();
                     // The starting value is found by subtracting, so afterUser.questPoint 120
                     // with treasureQuestPoint 20 shows a rise from 100 to 120.
                     questPointGetController.Initialize("魔力を獲得しました！", dateFinishResult.afterUser.questPoint - dateFinishResult.treasureQuestPoint, dateFinishResult.afterUser.questPoint, dateFinishResult.treasureQuestPoint);
                     return questPointGetPopup;
                 });
                popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.OK, delegate (PopupWindowView controller, GameObject contentChild)
                 {
                     controller.Dismiss();
                     // Pressing OK closes the popup and only then continues to the love level
                     // bonuses.
                     callback();
                 }));
                popupWindow.Show();
            }
            else
            {
                callback();
            }
        }

        /// <summary>
        /// When the love level rose and no skill-open bonus exists, a general love level popup
        /// comes first and then every bonus; when a skill-open bonus exists, that popup is skipped,
        /// because the skill-open popup uses the same love level prefab and controller.
        /// </summary>
        void RenderLoveLevelUpBonus()
        {
            List<GotBonus> bonuses = dateFinishResult.gotBonuses;
            List<GotBonus> filteredSkillBonuses = bonuses.Filter(b => b.IsSKillOpen());

            if (dateFinishResult.beforeUserMonster.currentLoveLevel.level < dateFinishResult.afterUserMonster.currentLoveLevel.level)
            {
                if (filteredSkillBonuses.IsEmpty())
                {
                    CreateLoveLevelPopup(delegate ()
                    {
                        StartCoroutine(RenderLoveLevelupBonusCoroutine(bonuses));
                    });
                }
                else
                {
                    StartCoroutine(RenderLoveLevelupBonusCoroutine(bonuses));
                }
            }
            else
            {
                // With no rise in love level, gotBonuses is never shown and the scene can be left
                // right away.
                isDateEnd = true;
            }
        }

        /// <summary>
        /// Shows the bonuses one after another, each waiting for its popup's OK before the next;
        /// after the last one, or at once for an empty list, isDateEnd is set.
        /// </summary>
        IEnumerator RenderLoveLevelupBonusCoroutine(List<GotBonus> bonuses)
        {
            foreach (GotBonus bonus in bonuses)
            {
                bool wait = true;
                CreateBonusPopup(bonus, delegate ()
                {
                    wait = false;
                });
                while (wait)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            isDateEnd = true;
        }

        void CreateLoveLevelPopup(System.Action onFinish)
        {
            PopupWindowView popupWindow = GlobalMenuManager.Instance.OpenPopupWindow();
            popupWindow.Initialize("親愛度レベルアップ", delegate (PopupWindowView controller)
            {
                GameObject loveLevelBonusResultObj = GameObject.Instantiate<GameObject>(loveLevelBonusPopupWindowPrefab);
                LoveLevelResultController loveLevelBonusResultController = loveLevelBonusResultObj.GetComponent<LoveLevelResultController>();
                loveLevelBonusResultController.Initialize(beforeUserMonster, afterUserMonster);
                return loveLevelBonusResultObj;
            });

            popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.OK, delegate (PopupWindowView controller, GameObject contentChild)
            {
                controller.Dismiss();
                onFinish();
            }));
            popupWindow.Show();
        }

        void CreateBonusPopup(GotBonus bonus, System.Action onFinish)
        {
            // Skill2Open, Skill3Open and Skill4Open share one popup; any other kind throws, which
            // ends the coroutine before isDateEnd is set.
            switch (bonus.GetKind())
            {
                case GotBonus.Kind.Skill2Open:
                case GotBonus.Kind.Skill3Open:
                case GotBonus.Kind.Skill4Open:
                    CreateSkillOpenBonusPopup(bonus, onFinish);
                    break;
                case GotBonus.Kind.Stone:
                    CreateStoneBonusPopup(bonus, onFinish);
                    break;
                case GotBonus.Kind.SkillHeart:
                    CreateSkillHeartBonusPopup(bonus, onFinish);
                    break;
                default:
                    throw new InvalidEnumArgumentException("unsupported bonus");
            }
        }

        void CreateSkillOpenBonusPopup(GotBonus bonus, System.Action onFinish)
        {
            PopupWindowView popupWindow = GlobalMenuManager.Instance.OpenPopupWindow();
            // resultController is set inside the content delegate and used after Show(true), so
            // this code needs that delegate to have run by then.
            LoveLevelResultController resultController = null;
            popupWindow.Initialize("親愛度レベルアップ", delegate (PopupWindowView controller)
            {
                GameObject loveLevelBonusResultObj = GameObject.Instantiate<GameObject>(loveLevelBonusPopupWindowPrefab);
                resultController = loveLevelBonusResultObj.GetComponent<LoveLevelResultController>();
                resultController.Initialize(beforeUserMonster, afterUserMonster, bonus);
                return loveLevelBonusResultObj;
            });

            popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.OK, delegate (PopupWindowView controller, GameObject contentChild)
            {
                controller.Dismiss();
                onFinish();
            }));

            // bodyButtons[0] is treated as the OK button added above; it stays disabled until
            // resultController.Render calls back, so the popup cannot be closed during that
            // animation.
            Button button = popupWindow.bodyButtons[0].GetComponent<Button>();
            button.interactable = false;
            popupWindow.Show(true);

            resultController.Render(delegate ()
            {
                button.interactable = true;
            });
        }

        void CreateSkillHeartBonusPopup(GotBonus bonus, System.Action onFinish)
        {
            PopupWindowView popupWindow = GlobalMenuManager.Instance.OpenPopupWindow();
            popupWindow.Initialize("親愛度レベルアップ", delegate (PopupWindowView controller)
            {
                GameObject loveLevelBonusResultObj = GameObject.Instantiate<GameObject>(skillHeartBonusPopupWindowPrefab);
                SkillHeartBonusResultController skillHeartBonusResultController = loveLevelBonusResultObj.GetComponent<SkillHeartBonusResultController>();
                skillHeartBonusResultController.Initialize(beforeUserMonster, afterUserMonster, bonus);
                return loveLevelBonusResultObj;
            });

            popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.OK, delegate (PopupWindowView controller, GameObject contentChild)
            {
                controller.Dismiss();
                onFinish();
            }));

            popupWindow.Show();
        }

        void CreateStoneBonusPopup(GotBonus bonus, System.Action onFinish)
        {
            PopupWindowView popupWindow = GlobalMenuManager.Instance.OpenPopupWindow();
            popupWindow.Initialize("親愛度レベルアップ", delegate (PopupWindowView controller)
            {
                GameObject stoneBonusResultPopupObj = GameObject.Instantiate<GameObject>(stoneBonusPopupWindowPrefab);
                StoneBonusResultController stoneBonusResultController = stoneBonusResultPopupObj.GetComponent<StoneBonusResultController>();
                stoneBonusResultController.Initialize(beforeUserMonster, afterUserMonster, bonus);
                return stoneBonusResultPopupObj;
            });

            popupWindow.AddAction(new PopupWindowAction(PopupWindowActionType.OK, delegate (PopupWindowView controller, GameObject contentChild)
            {
                controller.Dismiss();
                onFinish();
            }));

            popupWindow.Show();
        }

        void DateResultScenarioTalk()
        {
            string monsterName = dateFinishResult.beforeUserMonster.monster.name;
            characterTalkBalloonController.DisplayOn(dateFinishResult.beforeUserMonster.monster.GetImageId(), monsterName, dateResultTalk.timeLine, dateResultTalk.talk, dateResultTalk.voice);
        }

        WrappedUserMonster CreateWrappedUserMonster(UserMonster userMonster)
        {
            MonsterParameter monsterParameter = monsterParameterDao.FindBy(userMonster).GetOrException();
            return new WrappedUserMonster(userMonster, monsterParameter);
        }

        /// <summary>
        /// Love levels of 5 and above show a fixed label instead of a number: 4 shows "4", while 5
        /// or 7 show the label.
        /// </summary>
        string GetLoveLevelText(int level)
        {
            if (level >= 5)
            {
                return "俺の嫁";
            }
            return level.ToString();
        }

        /// <summary>
        /// The MAX check comes first, so a maximum level never shows its number.
        /// </summary>
        string GetLevelText(int level, bool isMax)
        {
            if (isMax)
            {
                return "MAX";
            }
            return level.ToString();
        }

        /// <summary>
        /// Any mouse-down event seen in OnGUI after isDateEnd is set loads the date top scene.
        /// </summary>
        void OnGUI()
        {
            Event current = Event.current;
            if (current.type == EventType.MouseDown && isDateEnd)
            {
                SceneManager.Instance.Load(SceneNames.DateTop);
            }
        }
    }
    #endregion
}
