/*
 * Gathers the account, personal and professional view models for a read-only review screen and
 * exposes their values as display strings. IsDirty reports changes from the account model only.
 * ToAccount builds an AccountTO from the account model and fills every other field with fixed
 * values.
 */
using MelnoRo.DataAccess.DataTransferObjects;
using RalmeNo.Utilities;
using System.Collections.Generic;

namespace MelnoRo.Dialogs.Profile
{
    internal class UserProfileViewModel : ViewModelBase, INavigable
    {
        #region fields

        private AccountInfoViewModel _accountVM;
        private PersonalInfoViewModel _personalVM;
        private ProfessionalInfoViewModel _professionalVM;

        /// <summary>
        /// Latches to true once the account model reports a change, and nothing in this class
        /// resets it.
        /// </summary>
        private bool _isDirty;

        #endregion

        #region ctor

        internal UserProfileViewModel()
        {
            BuildViewModel();
        }

        internal UserProfileViewModel(AccountTO account)
        {
            BuildViewModel(account);
        }

        private void BuildViewModel(AccountTO account)
        {
            _accountVM = new AccountInfoViewModel(account);
            _personalVM = new PersonalInfoViewModel(account);
            _professionalVM = new ProfessionalInfoViewModel(account);
        }

        private void BuildViewModel()
        {
            _accountVM = new AccountInfoViewModel();
            _personalVM = new PersonalInfoViewModel();
            _professionalVM = new ProfessionalInfoViewModel();
        }

        /// <summary>
        /// Keeps the given models by reference, so the values edited on them are what this review
        /// shows.
        /// </summary>
        internal UserProfileViewModel(AccountInfoViewModel _accountVM, PersonalInfoViewModel _personalVM, ProfessionalInfoViewModel _professionalVM)
        {
            this._accountVM = _accountVM;
            this._personalVM = _personalVM;
            this._professionalVM = _professionalVM;
        }

        #endregion

        #region INavigable implemetation

        //No validation in reviewing popup.
        public bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Cancel and save do nothing, so the review keeps no snapshot of its own.
        /// </summary>
        public void CancelChanges() { }
        
        public void SaveState() { }


        public bool IsDirty()
        {
            // when user didn't make any change from last time this function called, account model will return false

            if(_accountVM.IsDirty())
                 _isDirty=true;
            // Once any call sees the account model dirty, later calls keep returning true even if
            // that model no longer does. The personal and professional models are never consulted.
            return _isDirty;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Get-only pass-throughs that read the child models each time they are accessed.
        /// </summary>
        public string FirstName { get { return _personalVM.FirstName; } }
        public string MiddleInitial { get { return _personalVM.MiddleInitial; } }
        public string LastName { get { return _personalVM.LastName; } }
        public string AddressLine1 { get { return _personalVM.AddressLine1; } }
        public string AddressLine2 { get { return _personalVM.AddressLine2; } }
        public string City { get { return _personalVM.City; } }
        public string State { get { return _personalVM.State; } }
        public string Zip { get { return _personalVM.Zip; } }
        public string Country { get { return _personalVM.Country; } }
        public string Company { get { return _personalVM.Company; } }
        public string Phone { get { return _personalVM.Phone; } }
        public string PhoneExt { get { return _personalVM.PhoneExt; } }
        public string Fax { get { return _personalVM.Fax; } }

        public string UserName { get { return _accountVM.UserName; } }
        public string PasswordMasked { get { return _accountVM.PasswordMasked; } }
        public string SecretQuestion { get { return _accountVM.FormattedSecretQuestion; } }
        public string SecretQuestionAnswerMasked { get { return _accountVM.SecretQuestionAnswerMasked; } }

        /// <summary>
        /// These show labels rather than codes, so they throw KeyNotFoundException when the
        /// professional model holds an empty or unlisted code.
        /// </summary>
        public string FirmType { get { return _professionalVM.FormattedFirmType; } }
        public string IndustryRole { get { return _professionalVM.FormattedIndustryRole; } }
        /// <summary>
        /// The readable summary, for example "commercial, industrial", or an empty string when
        /// nothing is checked.
        /// </summary>
        public string ProjectTypes { get { return _professionalVM.ProjectTypes.ToString(); } }
        public string Licences { get { return _professionalVM.Licences.ToString(); } }

        #endregion



        internal ProfessionalInfoViewModel GetProfessionalViewModel()
        {
            return _professionalVM;
        }

        internal PersonalInfoViewModel GetPersonalViewModel()
        {
            return _personalVM;
        }

        internal AccountInfoViewModel GetAccountViewModel()
        {
            return _accountVM;
        }

        /// <summary>
        /// Only the fields set by _accountVM.PopulateAccount come from edited data. Location,
        /// security challenge, professional choices, middle name, phone extension, fax and
        /// demographics are fixed, and the personal and professional models are not read.
        /// recordSourceSystem becomes both Location.Address1 and the security answer.
        /// </summary>
        internal AccountTO ToAccount(string recordSourceSystem = "")
        {
            AccountTO result = new AccountTO();

            _accountVM.PopulateAccount(result);

            result.Location = new LocationTO() 
            { 
                Address1 = recordSourceSystem,
                Address2 = "FREE TRIAL", //Existing hard coded value
                City = "FREE TRIAL",
                State = "NY", 
                Zip = "NY",
                Country = "USA"
            };

            result.SecurityChallenges = new SecurityChallengeTO[]
            {
                new SecurityChallengeTO
                {
                    SecurityQuestion = "FAVORITE_SPORTS_TEAM",
                    Answer = recordSourceSystem,
                }
            };

            // Fixed professional values: one project preference (COMMERCIAL) and one license
            // (ARCHITECT), whatever the professional model holds.
            List<string> projectPreferences = new List<string>();
            projectPreferences.Add("COMMERCIAL");

            List<string> licesses = new List<string>();
            licesses.Add("ARCHITECT");
            result.CompanyType = "ARCHITECT_DESIGN_FIRM";
            result.IndustryRole = "ARCHITECTURE_DESIGN";
            result.MiddleName = string.Empty;
            result.PhoneExtension = "123";
            result.FaxNumber = "123-456-7890";

            result.ProjectPreferences = projectPreferences.ToArray();
            result.LicenseCertifications = licesses.ToArray();

            // Sets a single FIRM_REVENUE answer outright, replacing any Demographics value left by
            // the account model.
            result.Demographics = new List<DemographicTO>()
            {
                new DemographicTO{ DemographicType= "FIRM_REVENUE", Response="5 Mil - 15 Mil"}
            }.ToArray();

            return result;
        }
    }
}
