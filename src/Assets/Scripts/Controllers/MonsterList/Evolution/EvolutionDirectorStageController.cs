/*
 * Entry point of the evolution scene. On Start it takes the stored evolution result, wraps the
 * before and after monsters with their parameter data and initializes the direction controller. It
 * then fades the menu in, renders the sequence and returns to the evolution monster scene. If no
 * result is stored, it goes straight back to that scene.
 */
using System.Reflection;
using Selririx.Framework;
using Selririx.Framework.Extensions;
using Selririx.Moefan.Managers;
using JsonFx.Json;
using UnityEngine;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.MonsterList.Evolution
{
    public class EvolutionDirectorStageController: SelririxMonoBehaviour
    {
        public EvolutionDirectionController directionController;
        private MonsterParameterDao monsterParameterDao;

        private void Awake()
        {
            // Unity runs Awake before Start, so the DAO exists when Start looks up monster
            // parameters.
            monsterParameterDao = new MonsterParameterDao();
        }

        private void Start()
        {
            var loaded = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<EvolutionResult>("EvolutionDirector.EvolutionResult");
            if (!loaded.IsDefined())
            {
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.EvolutionMonster);
                return;
            }

            EvolutionResult result = loaded.Get();

            var beforeUserMonster = new WrappedUserMonster(result.before, monsterParameterDao.FindBy(result.before).GetOrException(null));
            var afterUserMonster = new WrappedUserMonster(result.after, monsterParameterDao.FindBy(result.after).GetOrException(null));
            directionController.Initialize(beforeUserMonster, afterUserMonster, result.isFirst);

            // Rendering starts only after the 0.5 second fade-in completes, and the scene change
            // happens only once rendering reports that it has finished.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.5f, () =>
                directionController.Render(() =>
                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.EvolutionMonster)
                ));
        }
    }
}
