/*
 * Flags for five side tutorials, each false until set; no logic here reads them.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class SubTutorialStatus
    {
        public bool finishedEnhancement;
        public bool finishedEvolution;
        public bool finishedDate;
        public bool finishedAlbum;
        public bool finishedSkillHeart;
    }

}
