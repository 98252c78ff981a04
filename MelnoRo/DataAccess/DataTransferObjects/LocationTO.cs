using System;

namespace MelnoRo.DataAccess.DataTransferObjects
{
    /// <summary>
    /// A postal address, used by accounts and by exported projects.
    /// </summary>
    public class LocationTO
    {
        public String Address1 { get; set; }
        public String Address2 { get; set; }
        public String City { get; set; }
        public String State { get; set; }
        public String Zip { get; set; }
        public String Country { get; set; }
    }
}
