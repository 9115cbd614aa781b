/*
 * Holds two NPCs in a list built in the constructor rather than read from a file, and finds one by
 * id.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;

namespace Selririx.Moefan.Data.Dao
{
    public class NPCDao
    {
        private List<NPC> list = new List<NPC>();
        public NPCDao()
        {
            list.Add(new NPC(1,"リネア"));
            list.Add(new NPC(2,"クロゥリア"));
        }
        public Option<NPC> findById(long id)
        {
            // The id is the first value given to each NPC constructor in the list above.
            return list.FindOption(v => v.id == id);
        }
    }
}
