/*
 * On scene start, plays the story scenario that runs around a battle and then loads the next
 * scene. It reads the current quest transaction and an optional story plan from memory storage.
 * From these it deserializes the scenario and its title JSON, then sets up the story player with
 * the area background and the battle story BGM. A chain of callbacks fixes the order: fade in,
 * show the title logo, hide it, play the story, fade out, stop the BGM, load a scene. A QuestBegin
 * plan leads into Battle. Other plans go to a stored next scene, or to QuestTop when none is
 * stored.
 */
using System;
using UnityEngine;
using JsonFx.Json;
using Selririx;
using Selririx.Framework;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.BattleStory {
  public class BattleStoryStageController : SelririxMonoBehaviour {
    /// <summary>
    /// Target type for the title JSON, which carries a title and a subTitle.
    /// </summary>
    private class BattleStoryTitle {
      public string title;
      public string subTitle;
    }

    public GameObject storyPlayerPrefab;
    public DateSpotLogoController logoController;

    StoryPlayerController storyPlayerController;

    void Start() {
      // A QuestTransaction must already be stored under this key, since the lookup is unwrapped
      // with GetOrException.
      var questTransaction = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<QuestTransaction>("QuestTransaction").GetOrException();
      var planOption = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<QuestResourceManager.StoryPlan>("StoryPlan");
      // When no plan is stored, scenario 1 of type QuestBegin is played, and that later leads into
      // the Battle scene.
      var plan = planOption.GetOrElse(new QuestResourceManager.StoryPlan(1, QuestResourceManager.StoryPlan.Type.QuestBegin));
      var gameObject = InstantiateAsChild(this.storyPlayerPrefab);
      var scenario = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.ReadScenario(plan);
      var story = JsonReader.Deserialize<Story>(scenario);

      storyPlayerController = gameObject.GetComponent<StoryPlayerController>();
      storyPlayerController.Initialize(story);
      storyPlayerController.SetBackgroundArea(questTransaction.area.backgroundImageId, "normal");
      storyPlayerController.SetBGMKey(BGMKey.BattleStory);
      var titleJson = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.ReadScenarioTitle(plan);
      var title = JsonReader.Deserialize<BattleStoryTitle>(titleJson);
      logoController.Initialize(title.title, title.subTitle);
      storyPlayerController.SetDisplay(true, false);

      // Each stage starts only from the previous stage's callback. Loading a scene inside the
      // final fade-out keeps the switch hidden behind the black screen.
      ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(1.0f, Color.black, () => {
        logoController.Render(() => {
          logoController.gameObject.SetActive(false);
          storyPlayerController.Play(() => {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(1.0f, Color.black, () => {
              storyPlayerController.StopBGM();
              if (plan.type != QuestResourceManager.StoryPlan.Type.QuestBegin) {
                // The next scene is read under its own storage key, separate from the plan.
                var nextSceneOption = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<SceneNames>(MemoryStorageManager.StorageKey.StoryPlanNextScene);
                if (nextSceneOption.IsDefined()) {
                  ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(nextSceneOption.Get());
                } else { // バトル後のストーリーの場合には next scene がないので、クエストトップに戻る
                  ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.QuestTop);
                }
              } else {
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Battle);
              }
            });
          });
        });
      });
    }
  }
}
