/*
 * Runs a date-talk sequence: it loads the finished date result and builds a queue of scenario
 * entries. It then chains story playback, a touch-interaction (osawari) stage, screen fades and a
 * transition through nested completion callbacks, and finally loads the date result scene. The
 * first pass shows the spot logo and a loading transition, then plays the before and after stories
 * on one story player and skips osawari. If the result defines a scenario level, a second pass
 * plays the before story, osawari and the after story at that level. Each scenario read takes one
 * queue entry, so the order of reads decides which level each read uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Common;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Services;
using static Selririx.Moefan.Services.DateTransactionService;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Utils.Extensions;
using static Selririx.Moefan.Utils.Extensions.GameObjectExtensions;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.Story;

namespace Selririx.Moefan.Controllers.Date {

public class DateTalkStageController : SelririxMonoBehaviour {
    public readonly static string OsawariLoveMaxKeyName = "OsawariLoveMax";

    public GameObject storyPlayerPrefab;
    public GameObject osawariPrefab;
    public GameObject loveMaxPrefab;
    public Sprite backgroundSprite;
    public Vector3 storyPlayerPosition;
    public Vector3 osawariPlayerPosition;
    public float storyPlayerCameraDepth;
    public float osawariPlayerCameraDepth;
    public EMTransition transition;
    public GameObject initialBackgroundContainer;
    public GameObject dateLoadingHeartPrefab;
    public GameObject dateLoadingTextPrefab;

    GameObject storyPlayerObject;
    GameObject osawariObject;
    StoryPlayerController storyPlayerController;
    DateOsawariController osawariController;
    DateFinishResultDao dateFinishResultDao;
    DateFinishResult dateFinishResult;
    ConfigurationDao configurationDao;

    public DateSpotLogoController logoController;

    /// <summary>
    /// Index of the next entry GetDateScenario returns; it only moves forward and is clamped to the
    /// last entry.
    /// </summary>
    int dateScenarioListIndex = 0;
    /// <summary>
    /// The first pass reads two entries in order: before story, then after story. The second pass
    /// reads three: before story, osawari, then after story.
    /// </summary>
    List<DateScenario> dateScenarioList = new List<DateScenario>();
    /// <summary>
    /// Set only when the result defines a scenario level; together with HasNextDateScenario it
    /// decides whether a second pass runs.
    /// </summary>
    bool hasLevelUpScenario;
    OsawariJson osawariJson;
    /// <summary>
    /// True during the first pass, which selects the logo intro, reuses one story player and skips
    /// osawari; cleared just before the second pass starts.
    /// </summary>
    bool isFirst = true;
    GameObject initialBackgroundObj;

    class DateScenario
    {
        public long monsterId;
        public int level;
        public DateScenario(long monsterId, int level)
        {
            this.monsterId = monsterId;
            this.level = level;
        }
    }

    /// <summary>
    /// The result must be loaded before CreateDateScenario reads its monster, and the list must be
    /// filled before PlayOsawariBeforeStory takes the first entry.
    /// </summary>
    void Start() {
        dateFinishResultDao = new DateFinishResultDao();
        configurationDao = new ConfigurationDao();
        dateFinishResult = dateFinishResultDao.Load().GetOrException();
        CreateDateScenario();
        isFirst = true;
        PlayOsawariBeforeStory();
    }

    void PlayOsawariBeforeStory() {
        CreateStoryPlayer();

        // Takes index 0 on the first pass and index 2 on the second.
        DateScenario dateScenario = GetDateScenario();
        string jsonData = MonsterResourceManager.Instance.ReadDateOsawariBeforeScenario(dateScenario.monsterId, dateScenario.level);
        Story story = JsonFx.Json.JsonReader.Deserialize<Story>(jsonData.ToString());
        storyPlayerController.Initialize(story, storyPlayerPosition, storyPlayerCameraDepth);
        storyPlayerController.SetBackgroundArea(dateFinishResult.dateSpot.area.backgroundImageId, "boss");
        storyPlayerController.SetBGMKey(BGMKey.Date);
        storyPlayerController.SetDisplay(true, false);

        // The first pass continues from OnLogoRendered through the transition rather than from
        // this method.
        if (isFirst) {
            GameObject initialBackgroundPrefa = QuestResourceManager.Instance.ReadAreaBackground(dateFinishResult.dateSpot.area.backgroundImageId, "normal");
            initialBackgroundObj = Instantiate(initialBackgroundPrefa) as GameObject;
            initialBackgroundContainer.AppendChild(initialBackgroundObj);

            logoController.Initialize(dateFinishResult.dateSpot.area.name, dateFinishResult.dateSpot.name);
            GlobalMenuManager.Instance.FadeIn(1.0f, () => {
                logoController.Render(() => {
                    OnLogoRendered();
                });
            });
        }
        else {
            // On the second pass no logo or transition is shown; the story starts as soon as the
            // fade-in ends.
            GlobalMenuManager.Instance.FadeIn(1.0f, () => {
                PlayOsawariBeforeStoryEnterOsawari();
            });
        }
    }

    void OnLogoRendered() {
        logoController.gameObject.SetActive(false);
        transition.flip = false;
        // The listener is added only here, which runs once, so it fires for both transition plays;
        // the flip flag tells the two apart.
        transition.onTransitionComplete.AddListener(() => {
            OnTransitionAction();
        });
        transition.Play();
    }

    void OnTransitionAction() {
        // Flip false means the forward play just finished, so the loading step runs; flip true
        // means the reversed play finished, so the story starts.
        if (!transition.flip) {
            StartCoroutine(PlayScenarioFromTransition());
        }
        else {
            PlayOsawariBeforeStoryEnterOsawari();
        }
    }

    IEnumerator PlayScenarioFromTransition() {
        // The initial background is removed before the loading heart and text are shown for four
        // seconds; then the transition is reversed and played again.
        Destroy(initialBackgroundObj);
        gameObject.AppendChild(Instantiate(dateLoadingHeartPrefab));
        gameObject.AppendChild(Instantiate(dateLoadingTextPrefab));
        yield return new WaitForSeconds(4);

        transition.flip = true;
        transition.FlipAnimationCurve();
        transition.Play();
    }


    void PlayOsawariBeforeStoryEnterOsawari() {
        storyPlayerController.CharactersFadeIn(() => {
        storyPlayerController.Play(() => {
            // On the first pass osawari is skipped, and the after story plays on this same story
            // player.
            if (isFirst) {
                PlayOsawariAfterStory();
            }
            else {
                storyPlayerController.FadeOutUI(() => {
                    storyPlayerController.SetDisplay(true, true);
                    GotoOsawari();
                });
            }
        });
        });
    }

    void GotoOsawari() {
        AudioClip audioClip = StoryResourceManager.Instance.ReadBgm(BGMResourceKey.Osawari);
        AudioManager.PlayForBGM(audioClip);

        CreateOsawari();
        // The osawari stage is built on the center character of the story player that just played,
        // so that player must still exist here.
        GameObject center = (GameObject) storyPlayerController.GetStoryCharacterObject(Story.Character.Position.Center);

        DateScenario dateScenario = GetDateScenario();
        // Takes index 3, the second entry at the level-up level.
        string jsonData = MonsterResourceManager.Instance.ReadDateOsawariScenario(dateScenario.monsterId, dateScenario.level);
        osawariJson = JsonFx.Json.JsonReader.Deserialize<OsawariJson>(jsonData.ToString());
        Monster monster = dateFinishResult.beforeUserMonster.monster;
        Configuration configuration = configurationDao.LoadOrException();

        // The tap and swipe love increments come from the stored configuration and must be set
        // before Initialize.
        osawariController.swipeAddLoveValue = configuration.swipeAdditionalLoveValue;
        osawariController.tapAddLoveValue = configuration.tapAdditionalLoveValue;
        osawariController.Initialize(center, osawariJson, monster, backgroundSprite, osawariPlayerPosition, osawariPlayerCameraDepth);

        StartCoroutine(LevelUpScenarioOsawari());
    }

    IEnumerator LevelUpScenarioOsawari() {
        // The love-max overlay is shown for 1.5 seconds before osawari play begins and is
        // destroyed 1.4 seconds after Play is called.
        GameObject loveMax = Instantiate(loveMaxPrefab, loveMaxPrefab.transform.position, loveMaxPrefab.transform.rotation) as GameObject;
        osawariController.gameObject.AppendChild(loveMax);
        yield return new WaitForSeconds(1.5f);
        
        // The play callback restores the story display, removes the osawari stage and moves on to
        // the after story.
        osawariController.Play(() => {
            storyPlayerController.SetDisplay(true, true);
            DestroyOsawari();
            PlayOsawariAfterStory();
        });

        yield return new WaitForSeconds(1.4f);
        Destroy(loveMax);
    }
    
    void PlayOsawariAfterStory() {
        // On the second pass a fresh story player is created and initialized; on the first pass
        // the existing player is only reset with the new story.
        if(isFirst == false) {
            CreateStoryPlayer();
        }

        // Takes index 1 on the first pass and index 4 on the second, where the clamp keeps the
        // index at 4.
        DateScenario dateScenario = GetDateScenario();
        string jsonData = MonsterResourceManager.Instance.ReadDateOsawariAfterScenario(dateScenario.monsterId, dateScenario.level);
        Story story = JsonFx.Json.JsonReader.Deserialize<Story>(jsonData.ToString());
        storyPlayerController.SetBGMKey(BGMKey.Date);
        if(isFirst == false) {
            storyPlayerController.Initialize(story, storyPlayerPosition, storyPlayerCameraDepth);
            storyPlayerController.SetBackgroundArea(dateFinishResult.dateSpot.area.backgroundImageId, "boss");
            GlobalMenuManager.Instance.FadeIn(1.0f, () => {
                PlayOsawariAfterScenario();
            });
        }
        else {
            storyPlayerController.ResetStory(story);
            PlayOsawariAfterScenario();
        }
    }

    void PlayOsawariAfterScenario() {
        storyPlayerController.Play(() => {
            storyPlayerController.FadeOutUI(() => {
                GlobalMenuManager.Instance.FadeOut(1, () => {
                // With a level the list has 5 entries: after the first pass the index is 2 and 2 <
                // 4, so the second pass runs. After it the index is 4, not below 4, so the result
                // scene loads.
                if (hasLevelUpScenario && HasNextDateScenario()) {
                    isFirst = false;
                    PlayOsawariBeforeStory();
                }
                else {
                    GotoDateBonusResult();
                }
                });
            });
        });
    }

    void GotoDateBonusResult() {
        SceneManager.Instance.Load(SceneNames.DateResult);
    }
    
    void CreateStoryPlayer() {
        // Any previous player is destroyed so only one story player child exists, and the
        // controller reference is replaced with the new one.
        if (storyPlayerObject != null) {
            Destroy(storyPlayerObject);
        }
        storyPlayerObject = InstantiateAsChild(storyPlayerPrefab);
        storyPlayerController = storyPlayerObject.GetComponent<StoryPlayerController>();
    }

    void CreateOsawari() {
        if (osawariObject != null) {
            Destroy(osawariObject);
        }
        osawariObject = InstantiateAsChild(osawariPrefab);
        osawariController = osawariObject.GetComponent<DateOsawariController>();
    }

    void DestroyOsawari() {
        if (osawariObject != null) {
            Destroy(osawariObject);
        }
    }

    void CreateDateScenario() {
        Monster monster = dateFinishResult.beforeUserMonster.monster;
        // These two level-0 entries feed the first pass.
        dateScenarioList.Add(new DateScenario(monster.GetImageId(), 0));
        dateScenarioList.Add(new DateScenario(monster.GetImageId(), 0));
        // With a defined level, three more entries are added at that level for the second pass's
        // three reads.
        if (dateFinishResult.PlayScenarioLevel.IsDefined()) {
            hasLevelUpScenario = true;
            long level = dateFinishResult.playScenarioLevel;
            dateScenarioList.Add(new DateScenario(monster.GetImageId(), (int)level));
            dateScenarioList.Add(new DateScenario(monster.GetImageId(), (int)level));
            dateScenarioList.Add(new DateScenario(monster.GetImageId(), (int)level));
        }
    }
    
    /// <summary>
    /// Returns the current entry and then advances; past the end the index stays on the last entry,
    /// so extra calls repeat it. For example, with 5 entries at index 4, it returns entry 4, the
    /// index becomes 5 and is clamped back to 4.
    /// </summary>
    DateScenario GetDateScenario() {
        DateScenario result = dateScenarioList[dateScenarioListIndex];
        dateScenarioListIndex++;
        if ((dateScenarioListIndex >= dateScenarioList.Count)) {
            dateScenarioListIndex = dateScenarioList.Count - 1;
        }

        return result;
    }
    
    /// <summary>
    /// True while the entry at the current index is not the last one. With 5 entries this holds at
    /// index 2 and not at index 4.
    /// </summary>
    bool HasNextDateScenario()  {
        return (dateScenarioListIndex < (dateScenarioList.Count - 1));
    }
}
}
