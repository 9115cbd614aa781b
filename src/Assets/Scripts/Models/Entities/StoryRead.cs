/*
 * Record of a story with its id and a type string, with no behaviour.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class StoryRead
    {
        public long id;
        public string type;
    }
}
