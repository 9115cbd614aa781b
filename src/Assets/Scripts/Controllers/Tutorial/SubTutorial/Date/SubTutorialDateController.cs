/*
 * Plays the date sub-tutorial story and then saves the status with finishedDate set to true.
 */
namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial.Date
{
    public class SubTutorialDateController : SubTutorialSimpleController
    {
        public void StartSubTutorial() {
            StartSubTutorial("SubTutorial/Date/sub_tutorial_date_01", s => {
                s.finishedDate = true;
                return s;
            });
        }
    }
}
