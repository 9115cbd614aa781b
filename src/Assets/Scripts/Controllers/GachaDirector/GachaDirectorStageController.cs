/*
 * Entry point of the gacha direction scene. It reads the stored draw result and returns to the
 * gacha scene when none is stored. Otherwise it initializes the direction controller, fades in
 * over 0.5 s, renders the animation and loads the result scene when that finishes.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.GachaDirector
{
    public class GachaDirectorStageController : SelririxMonoBehaviour
    {
        public GachaDirectionController directionController;

        private void Start()
        {
            // Uses Load here, while the result stage reads the same key with PopLoad.
            Option<GachaDrawResult> opt = MemoryStorageManager.Instance.Load<GachaDrawResult>("GachaDirector.GachaDrawResult");
            if (!opt.IsDefined())
            {
                SceneManager.Instance.Load(SceneNames.Gacha);
                return;
            }

            directionController.Initialize(opt.GetOrException());
            GlobalMenuManager.Instance.FadeIn(0.5f, () =>
            {
                StartAnimation();
            });
        }

        private void StartAnimation()
        {
            directionController.Render(() =>
            {
                Finish();
            });
        }

        private void Finish()
        {
            SceneManager.Instance.Load(SceneNames.GachaResult);
        }
    }
}
