/*
 * Plays the skill heart sub-tutorial story and, once the talk ends, saves the status with
 * finishedSkillHeart set to true.
 */
namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial.SkillHeart
{
    public class SubTutorialSkillHeartController : SubTutorialSimpleController
    {
        public void StartSubTutorial() {
            StartSubTutorial("SubTutorial/SkillHeart/sub_tutorial_skill_heart_01", s => {
                s.finishedSkillHeart = true;
                return s;
            });
        }
    }
}
