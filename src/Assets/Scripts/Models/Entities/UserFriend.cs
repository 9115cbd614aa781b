/*
 * A friendship entry; FormedTime parses the formedTime string through the inherited Parse on every
 * read.
 */
using System;

namespace Selririx.Moefan.Models.Entities
{
    public class UserFriend : BaseEntity
    {
        public long id;
        public string formedTime;
        public SimpleUser user;

        public DateTime FormedTime
        {
            get { return Parse(formedTime); }
        }
    }

}
