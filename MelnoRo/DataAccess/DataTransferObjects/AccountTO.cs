using System;

namespace MelnoRo.DataAccess.DataTransferObjects
{
    /// <summary>
    /// A user account. The user name is the e-mail address the user signs in with; a null
    /// password leaves the stored one unchanged when the account is saved.
    /// </summary>
    public class AccountTO : TransferObjectBase
    {
        public String UserName { get; set; }
        public String Password { get; set; }
        public String FirstName { get; set; }
        public String MiddleName { get; set; }
        public String LastName { get; set; }
        public String Company { get; set; }
        public String CompanyType { get; set; }
        public String IndustryRole { get; set; }
        public String PhoneAreaCode { get; set; }
        public String PhoneNumber { get; set; }
        public String PhoneExtension { get; set; }
        public String FaxNumber { get; set; }
        public LocationTO Location { get; set; }
        public SecurityChallengeTO[] SecurityChallenges { get; set; }
        public String[] ProjectPreferences { get; set; }
        public String[] LicenseCertifications { get; set; }
        public DemographicTO[] Demographics { get; set; }
    }

    public class SecurityChallengeTO
    {
        public String SecurityQuestion { get; set; }
        public String Answer { get; set; }
    }

    public class DemographicTO
    {
        public String DemographicType { get; set; }
        public String Response { get; set; }
    }
}
