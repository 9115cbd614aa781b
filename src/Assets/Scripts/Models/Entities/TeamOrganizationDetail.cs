/*
 * Pairs a user monster id with a priority within a team organization.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class TeamOrganizationDetail
    {
        public long userMonsterId;
        public int priority;
    }
}
