/*
 * Holds a user's id, name, password and access level, and gives a label such as "admin
 * (Operator)", or "n/a" when the name is null or empty.
 */
using System;

namespace Lorvanex.UI
{
    public class UserDetails
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public License.AccessLevels AccessLevel { get; set; }


        public string DisplayText
        {
            get
            {
                if (!String.IsNullOrEmpty(Username))
                {
                    return string.Format("{0} ({1})", Username, AccessLevel);
                }

                return "n/a";
            }
            
        }
     }
}
