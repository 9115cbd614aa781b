/*
 * Plays the enhancement sub-tutorial story and, once the talk ends, saves the status with
 * finishedEnhancement set to true.
 */
namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial.Enhancement
{
    public class SubTutorialEnhancementController : SubTutorialSimpleController
    {
        public void StartSubTutorial() {
            StartSubTutorial("SubTutorial/Enhancement/sub_tutorial_enhancement_01", s => {
                s.finishedEnhancement = true;
                return s;
            });
        }
    }
}
