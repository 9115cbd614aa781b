/*
 * Same shape as the received petition; PetitionedTime parses the petitionedTime string with the
 * inherited Parse on each read.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
    public class UserFriendSentPetition : BaseEntity
    {
        public long id;
        public string petitionedTime;
        public SimpleUser user;

        public DateTime PetitionedTime
        {
            get { return Parse(petitionedTime); }
        }
    }

}
