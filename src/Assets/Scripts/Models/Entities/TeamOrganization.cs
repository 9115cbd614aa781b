/*
 * Saved team layout for an area and level, with a save time and detail entries.
 */
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Entities
{
    public class TeamOrganization
    {
        public long areaId;
        public int level;
        public long saveTime;
        public List<TeamOrganizationDetail> details; 
    }
}
