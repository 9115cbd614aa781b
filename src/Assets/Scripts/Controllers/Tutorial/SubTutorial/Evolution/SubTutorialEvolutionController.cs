/*
 * Plays the evolution sub-tutorial story and then saves the sub-tutorial status with
 * finishedEvolution set to true.
 */
namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial.Evolution
{
    public class SubTutorialEvolutionController : SubTutorialSimpleController
    {
        public void StartSubTutorial() {
            StartSubTutorial("SubTutorial/Evolution/sub_tutorial_evolution_01", s => {
                s.finishedEvolution = true;
                return s;
            });
        }
    }
}
