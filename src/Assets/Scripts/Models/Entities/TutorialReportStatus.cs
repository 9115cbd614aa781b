/*
 * Carries one tutorial progress step as a plain string status built from the ReportStatus enum.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class TutorialReportStatus
    {
        public string status;

        public enum ReportStatus
        {
            FirstDownloadStart,
            FirstDownloadFinish,
            TutorialStart,
            FirstBattleEnded,
            FirstBattleAfterStoryEnded,
            SecondBattleEnded,
            ThirdBattleEnded,
            GachaDrawEnded,
            TutorialFinish,
            End,
        }

        /// <summary>
        /// Stores the member's name, so ReportStatus.GachaDrawEnded becomes "GachaDrawEnded";
        /// nothing else is set.
        /// </summary>
        public static TutorialReportStatus Create(ReportStatus status)
        {
            var logStatus = new TutorialReportStatus();
            logStatus.status = status.ToString();
            return logStatus;
        }

    }
}
