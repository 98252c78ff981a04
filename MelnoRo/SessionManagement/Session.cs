/*
 * Holds one login's session identifier, user name, default URL and validation flag. The copy
 * constructor is used to hand out snapshots.
 */
using System;

namespace MelnoRo.SessionManagement
{
    public class Session
    {
        public Session()
        { }

        public Session(Session sessionToCopy)
        { 
            this.SessionID = sessionToCopy.SessionID;
            this.UserName = sessionToCopy.UserName;
            this.Defaultrurl = sessionToCopy.Defaultrurl;
            this.HasBeenValidated = sessionToCopy.HasBeenValidated;
        }

        public String SessionID { get; set; }
        public String UserName { get; set; }
        public String Defaultrurl { get; set; }
        public Boolean HasBeenValidated { get; set; }
    }
}
