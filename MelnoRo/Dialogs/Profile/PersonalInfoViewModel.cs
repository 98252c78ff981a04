/*
 * Backs a profile form for a person's name, address, company and phone details, with
 * property-change notification on every editable field. It also holds lookup tables for countries,
 * the states of some countries, firm types and industry roles. Setting Country swaps in that
 * country's state table and clears the chosen State, so the constructor must build the tables
 * before it sets any defaults. Editing is transactional: SaveState takes a snapshot, IsDirty
 * compares the live fields to it, and CancelChanges copies it back and discards it. Validate fills
 * the error strings the view shows, and PopulateAccount writes the fields into an AccountTO.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;

using RalmeNo.Utilities;
using MelnoRo.DataAccess.DataTransferObjects;

namespace MelnoRo.Dialogs.Profile
{
	public class PersonalInfoViewModel : ViewModelBase, INavigable
    {
        #region Private Variables

        /// <summary>
        /// Shallow copy of this object taken by SaveState. It is null until the first SaveState and
        /// again after CancelChanges, and IsDirty and CancelChanges read it. Because the copy is
        /// shallow, the clone shares every dictionary with the live object and keeps a reference to
        /// the snapshot that existed before it.
        /// </summary>
        private PersonalInfoViewModel          _memento;
        /// <summary>
        /// The state table for the current country: one of the dictionaries inside _allStates, or
        /// null when that country has no entry there. PopulateStateList changes it, and
        /// CancelChanges restores it.
        /// </summary>
        private Dictionary<string,string>      _stateList;
        /// <summary>
        /// Maps three-letter country codes to display names. It is filled once in the constructor,
        /// and no shown code changes it afterwards.
        /// </summary>
        private Dictionary<string, string>     _countryList;
        /// <summary>
        /// Maps a country code to that country's subdivision table. Only USA, CAN, MEX and GBR have
        /// entries, and any other code leaves StateList null.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _allStates;
		/// <summary>
		/// Maps firm-type keys to display text. The key that is chosen ends up in
		/// AccountTO.CompanyType.
		/// </summary>
		private Dictionary<string, string>     _firmTypeList;
		/// <summary>
		/// Maps industry-role keys to display text. The key that is chosen ends up in
		/// AccountTO.IndustryRole.
		/// </summary>
		private Dictionary<string, string>     _industryRoleList;

        /// <summary>
        /// The text fields start as empty strings, not null. This lets Validate's IsNullOrEmpty
        /// checks and IsDirty's comparisons behave the same on a fresh object as after a user
        /// clears a field.
        /// </summary>
        private string _FirstName = string.Empty;
        private string _MiddleInitial = string.Empty;
        private string _LastName = string.Empty;
        private string _AddressLine1 = string.Empty;
        private string _AddressLine2 = string.Empty;
        private string _City = string.Empty;
        private string _State = string.Empty;
        private string _Zip = string.Empty;
        private string _Country = string.Empty;
        private string _Company = string.Empty;
        private string _Phone = string.Empty;
        private string _PhoneExt = string.Empty;
        private string _Fax = string.Empty;
        /// <summary>
        /// Each error string is empty when its part of the form is valid. Validate resets all five
        /// before it checks anything.
        /// </summary>
        private string _NameErrorString = string.Empty;
        private string _CompanyErrorString = string.Empty;
        private string _AddressErrorString = string.Empty;
        private string _CountryErrorString = string.Empty;
        private string _PhoneErrorString = string.Empty;
		private string _FirmType = string.Empty;
		private string _IndustryRole = string.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// The order matters here. The Country setter calls PopulateStateList, which indexes
        /// _allStates, so initializeStates must run before Country is set or the constructor throws
        /// a NullReferenceException. _Country starts empty, so assigning "USA" passes the setter's
        /// inequality check, loads the US state table and clears State. The FirmType and
        /// IndustryRole defaults are keys in the tables built just before them.
        /// </summary>
        public PersonalInfoViewModel()
        {
            initializeCountries();
            initializeStates();
			initializeIndustryRoleList();
			initializeFirmTypeList();

            Country = "USA";
			FirmType = "ARCHITECT_DESIGN_FIRM";
			IndustryRole = "ARCHITECTURE_DESIGN";
        }

        /// <summary>
        /// Copies a few account fields straight into the backing fields, with no notifications,
        /// after the default constructor has already set Country to "USA". The middle initial,
        /// address, phone extension, fax, firm type and industry role keep their defaults. For
        /// example, area code "555" and number "1234567" give a Phone of "555-1234567". If both are
        /// null, string.Format writes them as empty, so Phone becomes "-", which is non-empty and
        /// passes Validate's phone check.
        /// </summary>
        public PersonalInfoViewModel(AccountTO account)
            : this()
        {
            _FirstName = account.FirstName;
            _LastName = account.LastName;
            _Company = account.Company;
            _Phone = string.Format("{0}-{1}", account.PhoneAreaCode, account.PhoneNumber);
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// MemberwiseClone copies every field. The strings are immutable, so later edits here
        /// cannot reach the snapshot. The dictionaries are shared, so changing their contents would
        /// show up in both objects. Calling this again replaces the previous snapshot.
        /// </summary>
        public void SaveState()
        {
            _memento = (PersonalInfoViewModel) this.MemberwiseClone();
        }

        /// <summary>
        /// Restores the text fields from the snapshot and then drops it, so only one undo is
        /// possible per SaveState. SaveState must have been called first; otherwise _memento is
        /// null and the first access throws a NullReferenceException. FirmType, IndustryRole and
        /// the error strings are not restored. The fields are written directly, so bound controls
        /// receive no change notification from this method, but for the state list.
        /// </summary>
        public void CancelChanges()
        {
            this._FirstName = _memento._FirstName;
            this._MiddleInitial = _memento._MiddleInitial;
            this._LastName = _memento._LastName;
            this._AddressLine1 = _memento._AddressLine1;
            this._AddressLine2 = _memento._AddressLine2;
            this._City = _memento._City;
            this._State = _memento._State;
            this._Zip = _memento._Zip;
            // Writing _Country directly skips the Country setter. This matters because that setter
            // would run PopulateStateList and wipe the State value that was just restored on the
            // line above.
            this._Country = _memento._Country;
            this._Company = _memento._Company;
            this._Phone = _memento._Phone;
            this._PhoneExt = _memento._PhoneExt;
            this._Fax = _memento._Fax;
            // The state list goes back with the country, through its property.
            this.StateList = _memento._stateList;

            // Once the snapshot is cleared, IsDirty returns false until SaveState is called again,
            // and a second CancelChanges would throw.
            _memento = null;
        }

        /// <summary>
        /// Returns true when the form passes the checks. Every check runs even after an earlier one
        /// fails, so the user sees all the messages at once rather than one at a time. Only the
        /// name, company and phone fields are checked. The address and country messages are cleared
        /// here but never set.
        /// </summary>
        public bool Validate()
        {
            bool hasError = false;

            // The messages from the last run are reset through the properties, so any message that
            // no longer applies disappears from the bound view.
            NameErrorString = string.Empty;
            CompanyErrorString = string.Empty;
            AddressErrorString = string.Empty;
            CountryErrorString = string.Empty;
            PhoneErrorString = string.Empty;

            // When both names are empty, one combined message is shown. In the else branch at most
            // one of the two can be empty, so only one of the single-name messages below is ever
            // set. For example, FirstName "Ann" with an empty LastName gives "Please enter a last
            // name."
            if (string.IsNullOrEmpty(this._FirstName) && string.IsNullOrEmpty(this._LastName))
            {
                NameErrorString = "Please enter a first and last name.";
                hasError = true;
            }
            else
            {
                if (string.IsNullOrEmpty(this._FirstName))
                {
                    NameErrorString = "Please enter a first name.";
                    hasError = true;
                }

                if (string.IsNullOrEmpty(this._LastName))
                {
                    NameErrorString = "Please enter a last name.";
                    hasError = true;
                }
            }

            if (string.IsNullOrEmpty(this._Company))
            {
                CompanyErrorString = "Please enter a company name.";
                hasError = true;
            }

            // The check only requires a non-empty string; it does not look at the phone number's
            // format.
            if (string.IsNullOrEmpty(this._Phone))
            {
                PhoneErrorString = "Please enter a phone number.";
                hasError = true;
            }

            return !hasError;
        }

        /// <summary>
        /// Returns false when there is no snapshot, even if fields have changed. It compares the
        /// thirteen text fields by value with string ==, so null and "" count as different.
        /// FirmType, IndustryRole, the error strings and StateList are not part of the comparison.
        /// PopulateAccount can change _State, which can make this return true.
        /// </summary>
        public bool IsDirty()
        {
            if (_memento == null)
                return false;

            return this._FirstName != _memento._FirstName
                || this._MiddleInitial != _memento._MiddleInitial
                || this._LastName != _memento._LastName
                || this._AddressLine1 != _memento._AddressLine1
                || this._AddressLine2 != _memento._AddressLine2
                || this._City != _memento._City
                || this._State != _memento._State
                || this._Zip != _memento._Zip
                || this._Country != _memento._Country
                || this._Company != _memento._Company
                || this._Phone != _memento._Phone
                || this._PhoneExt != _memento._PhoneExt
				|| this._Fax != _memento._Fax;
        }

        #endregion

        #region User Properties

        /// <summary>
        /// Every editable property follows the same pattern. The setter assigns the value and
        /// notifies only when it actually differs, so setting the same value again raises nothing.
        /// The name passed to OnPropertyChanged is a string literal, so renaming a property means
        /// updating that string too.
        /// </summary>
        public string FirstName
        {
            get { return _FirstName; }
            set
            {
                if (value != _FirstName)
                {
                    _FirstName = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }

        public string MiddleInitial
        {
            get { return _MiddleInitial; }
            set
            {
                if (value != _MiddleInitial)
                {
                    _MiddleInitial = value;
                    OnPropertyChanged("MiddleInitial");
                }
            }
        }

        public string LastName
        {
            get { return _LastName; }
            set
            {
                if (value != _LastName)
                {
                    _LastName = value;
                    OnPropertyChanged("LastName");
                }
            }
        }

        public string AddressLine1
        {
            get { return _AddressLine1; }
            set
            {
                if (value != _AddressLine1)
                {
                    _AddressLine1 = value;
                    OnPropertyChanged("AddressLine1");
                }
            }
        }

        public string AddressLine2
        {
            get { return _AddressLine2; }
            set
            {
                if (value != _AddressLine2)
                {
                    _AddressLine2 = value;
                    OnPropertyChanged("AddressLine2");
                }
            }
        }

        public string City
        {
            get { return _City; }
            set
            {
                if (value != _City)
                {
                    _City = value;
                    OnPropertyChanged("City");
                }
            }
        }

        /// <summary>
        /// The setter accepts any string. It does not check that the value is a key in StateList.
        /// </summary>
        public string State
        {
            get { return _State; }
            set
            {
                if (value != _State)
                {
                    _State = value;
                    OnPropertyChanged("State");
                }
            }
        }

        public string Zip
        {
            get { return _Zip; }
            set
            {
                if (value != _Zip)
                {
                    _Zip = value;
                    OnPropertyChanged("Zip");
                }
            }
        }

        /// <summary>
        /// The field is assigned before PopulateStateList runs, so StateList and State raise their
        /// notifications before Country does. For example, changing "USA" to "CAN" loads the
        /// provinces and clears State, while "FRA" sets StateList to null. Setting the same country
        /// again leaves State alone. A null value reaches Dictionary.ContainsKey, which throws
        /// ArgumentNullException.
        /// </summary>
        public string Country
        {
            get { return _Country; }
            set
            {
                if (value != _Country)
                {
                    _Country = value;
                    PopulateStateList(value);
                    OnPropertyChanged("Country");
                }
            }
        }

        public string Company
        {
            get { return _Company; }
            set
            {
                if (value != _Company)
                {
                    _Company = value;
                    OnPropertyChanged("Company");
                }
            }
        }

        public string Phone
        {
            get { return _Phone; }
            set
            {
                if (value != _Phone)
                {
                    _Phone = value;
                    OnPropertyChanged("Phone");
                }
            }
        }

        public string PhoneExt
        {
            get { return _PhoneExt; }
            set
            {
                if (value != _PhoneExt)
                {
                    _PhoneExt = value;
                    OnPropertyChanged("PhoneExt");
                }
            }
        }

        public string Fax
        {
            get { return _Fax; }
            set
            {
                if (value != _Fax)
                {
                    _Fax = value;
                    OnPropertyChanged("Fax");
                }
            }
        }

        /// <summary>
        /// Bound error text for the name fields, set only by Validate.
        /// </summary>
        public string NameErrorString
        {
            get { return _NameErrorString; }
            set
            {
                if(value != _NameErrorString)
                {
                    _NameErrorString = value;
                    OnPropertyChanged("NameErrorString");
                }
            }
        }
        public string CompanyErrorString
        {
            get { return _CompanyErrorString; }
            set
            {
                if (value != _CompanyErrorString)
                {
                    _CompanyErrorString = value;
                    OnPropertyChanged("CompanyErrorString");
                }
            }
        }
        public string AddressErrorString
        {
            get { return _AddressErrorString; }
            set
            {
                if (value != _AddressErrorString)
                {
                    _AddressErrorString = value;
                    OnPropertyChanged("AddressErrorString");
                }
            }
        }
        public string CountryErrorString
        {
            get { return _CountryErrorString; }
            set
            {
                if (value != _CountryErrorString)
                {
                    _CountryErrorString = value;
                    OnPropertyChanged("CountryErrorString");
                }
            }
        }
        public string PhoneErrorString
        {
            get { return _PhoneErrorString; }
            set
            {
                if (value != _PhoneErrorString)
                {
                    _PhoneErrorString = value;
                    OnPropertyChanged("PhoneErrorString");
                }
            }
        }

        /// <summary>
        /// The inequality check compares dictionary references, not contents. Reassigning the same
        /// table instance raises no notification.
        /// </summary>
        public Dictionary<string, string> StateList
        {
            get
            {
                return _stateList;
            }
            set
            {
                if (value != _stateList)
                {
                    _stateList = value;
                    OnPropertyChanged("StateList");
                }
            }
        }

        /// <summary>
        /// This property is read-only. Its keys are the codes that Country expects and that
        /// _allStates is indexed by.
        /// </summary>
        public Dictionary<string, string> CountryList
        {
            get
            {
                return _countryList;
            }
        }

		public string FirmType
		{
			get { return _FirmType; }
			set
			{
				if(value != _FirmType)
				{
					_FirmType = value;
					OnPropertyChanged("FirmType");
				}
			}
		}

		/// <summary>
		/// Read-only lookup, presumably for a selector. FirmType holds one of its keys, not the
		/// display text.
		/// </summary>
		public Dictionary<string, string> FirmTypeList
		{
			get
			{
				return _firmTypeList;
			}
		}

		public string IndustryRole
		{
			get { return _IndustryRole; }
			set
			{
				if (value != _IndustryRole)
				{
					_IndustryRole = value;
					OnPropertyChanged("IndustryRole");
				}
			}
		}

		/// <summary>
		/// Read-only lookup. IndustryRole holds one of its keys, not the display text.
		/// </summary>
		public Dictionary<string, string> IndustryRoleList
		{
			get
			{
				return _industryRoleList;
			}
		}

        #endregion

        #region Implementation

        /// <summary>
        /// Both branches clear State, because a state chosen under the old country would not belong
        /// to the new one. Country codes without a table get a null StateList rather than an empty
        /// dictionary.
        /// </summary>
        private void PopulateStateList(string countryCode)
        {
            if (this._allStates.ContainsKey(countryCode))
            {
                this.StateList = this._allStates[countryCode];
                this.State = string.Empty;
            }
            else
            {
                this.StateList = null;
                this.State = string.Empty;
            }
        }

        /// <summary>
        /// Copies the form into the caller's account object and replaces its Location with a new
        /// LocationTO on each call. An empty State is replaced by the country code in the backing
        /// field itself, with no notification. For example, with Country "FRA" and no State, both
        /// the location and the State property then read "FRA". Phone goes across whole, unlike the
        /// constructor, which builds it from an area code and a number. MiddleInitial maps to
        /// MiddleName and FirmType maps to CompanyType.
        /// </summary>
        public void PopulateAccount(AccountTO result)
        {
            result.FirstName = _FirstName;
            result.MiddleName = _MiddleInitial;
            result.LastName = _LastName;
            if(string.IsNullOrEmpty(_State))
            {
                _State = _Country;
            }
            result.Location = new LocationTO()
                                  {
                                      Address1 = _AddressLine1,
                                      Address2 = _AddressLine2,
                                      City = _City,
                                      State = _State,
                                      Zip = _Zip,
                                      Country = _Country
                                  };
            result.Company = _Company;
            result.PhoneNumber = _Phone;
            result.PhoneExtension = _PhoneExt;
            result.FaxNumber = _Fax;
			result.IndustryRole = _IndustryRole;
			result.CompanyType = _FirmType;
        }

        /// <summary>
        /// The keys are three-letter country codes, and the same codes are used as keys in
        /// _allStates and as the default "USA" in the constructor. The collection initializer calls
        /// Add for each pair, so a duplicate key would throw ArgumentException when the view model
        /// is constructed.
        /// </summary>
        private void initializeCountries()
        {
            // ISO World Country Codes
            _countryList = new Dictionary<string, string>()
                {
                    { "AFG", "AFGHANISTAN" },
                    { "ALB", "ALBANIA" },
                    { "DZA", "ALGERIA" },
                    { "ASM", "AMERICAN SAMOA" },
                    { "AND", "ANDORRA" },
                    { "AGO", "ANGOLA" },
                    { "AIA", "ANGUILLA" },
                    { "ATA", "ANTARCTICA" },
                    { "ATG", "ANTIGUA AND BARBUDA" },
                    { "ARG", "ARGENTINA" },
                    { "ARM", "ARMENIA" },
                    { "ABW", "ARUBA" },
                    { "AUS", "AUSTRALIA" },
                    { "AUT", "AUSTRIA" },
                    { "AZE", "AZERBAIJAN" },
                    { "BHS", "BAHAMAS" },
                    { "BHR", "BAHRAIN" },
                    { "BGD", "BANGLADESH" },
                    { "BRB", "BARBADOS" },
                    { "BLR", "BELARUS" },
                    { "BEL", "BELGIUM" },
                    { "BLZ", "BELIZE" },
                    { "BEN", "BENIN" },
                    { "BMU", "BERMUDA" },
                    { "BTN", "BHUTAN" },
                    { "BOL", "BOLIVIA" },
                    { "BES", "BONAIRE, SINT EUSTATIAS AND SABA" },
                    { "BIH", "BOSNIA AND HERZEGOVINA" },
                    { "BWA", "BOTSWANA" },
                    { "BVT", "BOUVET ISLAND" },
                    { "BRA", "BRAZIL" },
                    { "IOT", "BRITISH INDIAN OCEAN TERRITORY" },
                    { "VGB", "BRITISH VIRGIN ISLANDS" },
                    { "BRN", "BRUNEI" },
                    { "BGR", "BULGARIA" },
                    { "BFA", "BURKINA FASO" },
                    { "MMR", "BURMA (MYANMAR)" },
                    { "BDI", "BURUNDI" },
                    { "KHM", "CAMBODIA" },
                    { "CMR", "CAMEROON" },
                    { "CAN", "CANADA" },
                    { "CPV", "CAPE VERDE" },
                    { "CYM", "CAYMAN ISLANDS" },
                    { "CAF", "CENTRAL AFRICAN REPUBLIC" },
                    { "TCD", "CHAD" },
                    { "CHL", "CHILE" },
                    { "CHN", "CHINA" },
                    { "CXR", "CHRISTMAS ISLAND" },
                    { "CCK", "COCOS (KEELING) ISLANDS" },
                    { "COL", "COLOMBIA" },
                    { "COM", "COMOROS" },
                    { "COK", "COOK ISLANDS" },
                    { "CRI", "COSTA RICA" },
                    { "CIV", "COTE D'IVOIRE" },
                    { "HRV", "CROATIA" },
                    { "CUB", "CUBA" },
                    { "CUW", "CURACAO" },
                    { "CYP", "CYPRUS" },
                    { "CZE", "CZECH REPUBLIC" },
                    { "COD", "DEMOCRATIC REPUBLIC OF THE CONGO" },
                    { "DNK", "DENMARK" },
                    { "DJI", "DJIBOUTI" },
                    { "DMA", "DOMINICA" },
                    { "DOM", "DOMINICAN REPUBLIC" },
                    { "TLS", "EAST TIMOR" },
                    { "ECU", "ECUADOR" },
                    { "EGY", "EGYPT" },
                    { "SLV", "EL SALVADOR" },
                    { "GNQ", "EQUATORIAL GUINEA" },
                    { "ERI", "ERITREA" },
                    { "EST", "ESTONIA" },
                    { "ETH", "ETHIOPIA" },
                    { "FLK", "FALKLAND ISLANDS (MALVINAS)" },
                    { "FRO", "FAROE ISLANDS" },
                    { "FJI", "FIJI" },
                    { "FIN", "FINLAND" },
                    { "FRA", "FRANCE" },
                    { "FXX", "FRANCE, METROPOLITAN" },
                    { "GUF", "FRENCH GUIANA" },
                    { "PYF", "FRENCH POLYNESIA" },
                    { "ATF", "FRENCH SOUTHERN AND ANTARCTIC LANDS" },
                    { "GAB", "GABON" },
                    { "GMB", "GAMBIA" },
                    { "GEO", "GEORGIA" },
                    { "DEU", "GERMANY" },
                    { "GHA", "GHANA" },
                    { "GIB", "GIBRALTAR" },
                    { "GRC", "GREECE" },
                    { "GRL", "GREENLAND" },
                    { "GRD", "GRENADA" },
                    { "GLP", "GUADELOUPE" },
                    { "GUM", "GUAM" },
                    { "GTM", "GUATEMALA" },
                    { "GGY", "GUERNSEY" },
                    { "GIN", "GUINEA" },
                    { "GNB", "GUINEA-BISSAU" },
                    { "GUY", "GUYANA" },
                    { "HTI", "HAITI" },
                    { "HMD", "HEARD ISLAND AND MCDONALD ISLANDS" },
                    { "HND", "HONDURAS" },
                    { "HKG", "HONG KONG" },
                    { "HUN", "HUNGARY" },
                    { "ISL", "ICELAND" },
                    { "IND", "INDIA" },
                    { "IDN", "INDONESIA" },
                    { "IRN", "IRAN" },
                    { "IRQ", "IRAQ" },
                    { "IRL", "IRELAND" },
                    { "IMN", "ISLE OF MAN" },
                    { "ISR", "ISRAEL" },
                    { "ITA", "ITALY" },
                    { "JAM", "JAMAICA" },
                    { "JPN", "JAPAN" },
                    { "JEY", "JERSEY" },
                    { "JOR", "JORDAN" },
                    { "KAZ", "KAZAKHSTAN" },
                    { "KEN", "KENYA" },
                    { "KIR", "KIRIBATI" },
                    { "XKS", "KOSOVO" },
                    { "KWT", "KUWAIT" },
                    { "KGZ", "KYRGYZSTAN" },
                    { "LAO", "LAOS" },
                    { "LVA", "LATVIA" },
                    { "LBN", "LEBANON" },
                    { "LSO", "LESOTHO" },
                    { "LBR", "LIBERIA" },
                    { "LBY", "LIBYA" },
                    { "LIE", "LIECHTENSTEIN" },
                    { "LTU", "LITHUANIA" },
                    { "LUX", "LUXEMBOURG" },
                    { "MAC", "MACAU" },
                    { "MKD", "MACEDONIA" },
                    { "MDG", "MADAGASCAR" },
                    { "MWI", "MALAWI" },
                    { "MYS", "MALAYSIA" },
                    { "MDV", "MALDIVES" },
                    { "MLI", "MALI" },
                    { "MLT", "MALTA" },
                    { "MHL", "MARSHALL ISLANDS" },
                    { "MTQ", "MARTINIQUE" },
                    { "MRT", "MAURITANIA" },
                    { "MUS", "MAURITIUS" },
                    { "MYT", "MAYOTTE" },
                    { "MEX", "MEXICO" },
                    { "FSM", "MICRONESIA" },
                    { "MDA", "MOLDOVA" },
                    { "MCO", "MONACO" },
                    { "MNG", "MONGOLIA" },
                    { "MNE", "MONTENEGRO" },
                    { "MSR", "MONTSERRAT" },
                    { "MAR", "MOROCCO" },
                    { "MOZ", "MOZAMBIQUE" },
                    { "NAM", "NAMIBIA" },
                    { "NRU", "NAURU" },
                    { "NPL", "NEPAL" },
                    { "NLD", "NETHERLANDS" },
                    { "NCL", "NEW CALEDONIA" },
                    { "NZL", "NEW ZEALAND" },
                    { "NIC", "NICARAGUA" },
                    { "NER", "NIGER" },
                    { "NGA", "NIGERIA" },
                    { "NIU", "NIUE" },
                    { "NFK", "NORFOLK ISLAND" },
                    { "PRK", "NORTH KOREA" },
                    { "MNP", "NORTHERN MARIANA ISLANDS" },
                    { "NOR", "NORWAY" },
                    { "OMN", "OMAN" },
                    { "PAK", "PAKISTAN" },
                    { "PLW", "PALAU" },
                    { "PAN", "PANAMA" },
                    { "PNG", "PAPUA NEW GUINEA" },
                    { "PRY", "PARAGUAY" },
                    { "PER", "PERU" },
                    { "PHL", "PHILIPPINES" },
                    { "PCN", "PITCAIRN ISLANDS" },
                    { "POL", "POLAND" },
                    { "PRT", "PORTUGAL" },
                    { "PRI", "PUERTO RICO" },
                    { "QAT", "QATAR" },
                    { "COG", "REPUBLIC OF THE CONGO" },
                    { "REU", "REUNION" },
                    { "ROU", "ROMANIA" },
                    { "RUS", "RUSSIA" },
                    { "RWA", "RWANDA" },
                    { "BLM", "SAINT BARTHELEMY" },
                    { "SHN", "SAINT HELENA, ASCENSION, AND TRISTAN DA CUNHA" },
                    { "KNA", "SAINT KITTS AND NEVIS" },
                    { "LCA", "SAINT LUCIA" },
                    { "MAF", "SAINT MARTIN" },
                    { "SPM", "SAINT PIERRE AND MIQUELON" },
                    { "VCT", "SAINT VINCENT AND THE GRENADINES" },
                    { "WSM", "SAMOA" },
                    { "SMR", "SAN MARINO" },
                    { "STP", "SAO TOME AND PRINCIPE" },
                    { "SAU", "SAUDI ARABIA" },
                    { "SEN", "SENEGAL" },
                    { "SRB", "SERBIA" },
                    { "SYC", "SEYCHELLES" },
                    { "SLE", "SIERRA LEONE" },
                    { "SGP", "SINGAPORE" },
                    { "SXM", "SINT MAARTEN" },
                    { "SVK", "SLOVAKIA" },
                    { "SVN", "SLOVENIA" },
                    { "SLB", "SOLOMON ISLANDS" },
                    { "SOM", "SOMALIA" },
                    { "ZAF", "SOUTH AFRICA" },
                    { "SGS", "SOUTH GEORGIA AND THE ISLANDS" },
                    { "KOR", "SOUTH KOREA" },
                    { "SSD", "SOUTH SUDAN" },
                    { "ESP", "SPAIN" },
                    { "LKA", "SRI LANKA" },
                    { "SDN", "SUDAN" },
                    { "SUR", "SURINAME" },
                    { "SJM", "SVALBARD" },
                    { "SWZ", "SWAZILAND" },
                    { "SWE", "SWEDEN" },
                    { "CHE", "SWITZERLAND" },
                    { "SYR", "SYRIA" },
                    { "TWN", "TAIWAN" },
                    { "TJK", "TAJIKISTAN" },
                    { "TZA", "TANZANIA" },
                    { "THA", "THAILAND" },
                    { "TGO", "TOGO" },
                    { "TKL", "TOKELAU" },
                    { "TON", "TONGA" },
                    { "TTO", "TRINIDAD AND TOBAGO" },
                    { "TUN", "TUNISIA" },
                    { "TUR", "TURKEY" },
                    { "TKM", "TURKMENISTAN" },
                    { "TCA", "TURKS AND CAICOS ISLANDS" },
                    { "TUV", "TUVALU" },
                    { "UGA", "UGANDA" },
                    { "UKR", "UKRAINE" },
                    { "ARE", "UNITED ARAB EMIRATES" },
                    { "GBR", "UNITED KINGDOM" },
                    { "UMI", "UNITED STATES MINOR OUTLYING ISLANDS" },
                    { "USA", "UNITED STATES OF AMERICA" },
                    { "URY", "URUGUAY" },
                    { "UZB", "UZBEKISTAN" },
                    { "VUT", "VANUATU" },
                    { "VAT", "VATICAN CITY" },
                    { "VEN", "VENEZUELA" },
                    { "VNM", "VIETNAM" },
                    { "VIR", "VIRGIN ISLANDS" },
                    { "WLF", "WALLIS AND FUTUNA" },
                    { "PSE", "WEST BANK AND GAZA STRIP" },
                    { "ESH", "WESTERN SAHARA" },
                    { "YEM", "YEMEN" },
                    { "ZMB", "ZAMBIA" },
                    { "ZWE", "ZIMBABWE" }
                };
            
        }
        /// <summary>
        /// Builds one table per supported country, each mapping a subdivision code to its display
        /// name, and registers it under that country's code from _countryList. A duplicate key in
        /// any initializer, or the same country added twice, throws ArgumentException in the
        /// constructor.
        /// </summary>
        private void initializeStates()
        {
            _allStates = new Dictionary<string, Dictionary<string, string>>();

            Dictionary<string, string> stateList = new Dictionary<string, string>() 
                {
                    { "AL" , "ALABAMA" },                    
                    { "AK" , "ALASKA" },
                    { "AZ" , "ARIZONA" },
                    { "AR" , "ARKANSAS" },
                    { "CA" , "CALIFORNIA" },
                    { "CO" , "COLORADO" },
                    { "CT" , "CONNECTICUT" },                    
                    { "DE" , "DELAWARE" },
                    { "DC" , "DIST. OF COL" },
                    { "FL" , "FLORIDA" },
                    { "GA" , "GEORGIA" },
                    { "HI" , "HAWAII" },
                    { "ID" , "IDAHO" },
                    { "IL" , "ILLINOIS" },
                    { "IN" , "INDIANA" },
                    { "IA" , "IOWA" },
                    { "KS" , "KANSAS" },                    
                    { "KY" , "KENTUCKY" },
                    { "LA" , "LOUISIANA" },
                    { "ME" , "MAINE" },
                    { "MD" , "MARYLAND" },
                    { "MA" , "MASSACHUSETTS" },
                    { "MI" , "MICHIGAN" },                    
                    { "MN" , "MINNESOTA" },                    
                    { "MS" , "MISSISSIPPI" },                    
                    { "MO" , "MISSOURI" },
                    { "MT" , "MONTANA" },
                    { "NE" , "NEBRASKA" },
                    { "NV" , "NEVADA" },                    
                    { "NH" , "NEW HAMPSHIRE" },
                    { "NJ" , "NEW JERSEY" },
                    { "NM" , "NEW MEXICO" },
                    { "NY" , "NEW YORK" },
                    { "NC" , "NORTH CAROLINA" },
                    { "ND" , "NORTH DAKOTA" },
                    { "OH" , "OHIO" },
                    { "OK" , "OKLAHOMA" },
                    { "OR" , "OREGON" },
                    { "PA" , "PENNSYLVANIA" },
                    { "RI" , "RHODE ISLAND" },
                    { "SC" , "SOUTH CAROLINA" },                    
                    { "SD" , "SOUTH DAKOTA" },
                    { "TN" , "TENNESSEE" },
                    { "TX" , "TEXAS" },
                    { "UT" , "UTAH" },
                    { "VT" , "VERMONT" },
                    { "VA" , "VIRGINIA" },
                    { "WA" , "WASHINGTON" },
                    { "WV" , "WEST VIRGINIA" },
                    { "WI" , "WISCONSIN" },
                    { "WY" , "WYOMING" }
                };
            // Registered under "USA", the country the constructor selects by default, so this
            // table is the StateList a new form starts with.
            _allStates.Add("USA", stateList);


            Dictionary<string, string> provinceList = new Dictionary<string, string>()
                { 

                    { "AB", "ALBERTA" },
                    { "BC", "BRITISH COLUMBIA" },
                    { "MB", "MANITOBA" },
                    { "NB", "NEW BRUNSWICK" },
                    { "NF", "NEWFOUNDLAND/LABRADOR" },
                    { "NT", "NORTHWEST TERRITORIES" },
                    { "NS", "NOVA SCOTIA" },
                    { "NU", "NUNAVUT" },
                    { "ON", "ONTARIO" },
                    { "PE", "PRINCE EDWARD ISLAND" },
                    { "QC", "QUEBEC" },
                    { "SK", "SASKATCHEWAN" },
                    { "YT", "YUKON TERRITORY" }
                };
            // "CAN" is the key for CANADA in _countryList, so choosing that country loads these
            // thirteen entries.
            _allStates.Add("CAN", provinceList);

            Dictionary<string, string> mexicanStatesList = new Dictionary<string, string>()
                {
                    { "AH", "AGUASCALIENTES" },
                    { "BK", "BAJA CALIFORNIA" },
                    { "BM", "BAJA CALIFORNIA SUR" },
                    { "CP", "CAMPECHE" },
                    { "CQ", "CHIAPAS" },
                    { "CW", "CHIHUAHUA" },
                    { "CE", "COAHUILA DE ZARAGOZA" },
                    { "CJ", "COLIMA" },
                    { "DF", "DISTRITO FEDERAL" },
                    { "DR", "DURANGO" },
                    { "GJ", "GUANAJUATO" },
                    { "GK", "GUERRERO" },
                    { "HD", "HIDALGO" },
                    { "JL", "JALISCO" },
                    { "JA", "MICHOACAN DE OCAMPO" },
                    { "JB", "MORELOS" },
                    { "NQ", "NAYARIT" },
                    { "NX", "NUEVO LEON" },
                    { "OX", "OAXACA" },
                    { "PB", "PUEBLA" },
                    { "QR", "QUERETARO DE ARTEAGA" },
                    { "QT", "QUINTANA ROO" },
                    { "SQ", "SAN LUIS POTOSI" },
                    { "IW", "SINALOA" },
                    { "SX", "SONORA" },
                    { "QM", "STATE OF MEXICO" },
                    { "TB", "TABASCO" },
                    { "TA", "TAMAULIPAS" },
                    { "TE", "TLAXCALA" },
                    { "VZ", "VERACRUZ-LLAVE" },
                    { "YC", "YUCATAN" },
                    { "ZC", "ZACATECAS" }
                };
            // "MEX" is the key for MEXICO in _countryList.
            _allStates.Add("MEX", mexicanStatesList);

            Dictionary<string, string> ukList = new Dictionary<string, string>()
                {
                    { "UK", "ENGLAND" },                    
                    { "UI", "NORTHERN IRELAND" },
                    { "UL", "SCOTLAND" },                    
                    { "UNITED KINGDOM", "UNITED KINGDOM" },
                    { "UW", "WALES" },                    
                };
            // Most keys in this table are two letters long, but one entry uses "UNITED KINGDOM" as
            // both its key and its display name.
            _allStates.Add("GBR", ukList);
        }

		/// <summary>
		/// Built before the constructor sets FirmType, whose default "ARCHITECT_DESIGN_FIRM" is the
		/// first key here.
		/// </summary>
		private void initializeFirmTypeList()
		{
			_firmTypeList = new Dictionary<string, string>()
			{
				{"ARCHITECT_DESIGN_FIRM", "Architect/Design Firm"},
                {"CONSTRUCTION_BUILD_FIRM", "Construction/Build Firm"},
                {"ENGINEERING_FIRM", "Engineering Firm"},
                {"REAL_ESTATE_BUILDING_OWNER_GOVERNMENT_DEVELOPER", "Real Estate / Building Owner / Government / Developer"},
                {"MANUFACTURER_OF_BUILDING_PRODUCTS_EQUIPMENT", "Manufacturer of Building Products / Equipment" },
                {"DISTRIBUTOR_WHOLESALER_RETAILER", "Distributor / Wholesale / Retail" },
                {"FINANCE_INSURER", "Finance / Insurance" },
                {"OTHERS", "Others"}
		    };
        }

		/// <summary>
		/// Built before the constructor sets IndustryRole, whose default "ARCHITECTURE_DESIGN" is a
		/// key here.
		/// </summary>
		private void initializeIndustryRoleList()
		{
			_industryRoleList = new Dictionary<string, string>()
			{
                    {"ARCHITECTURE_DESIGN", "Architecture / Design (including Mgmt & Staff)"},
					{ "ENGINEERING", "Engineering"},
                    {"CONTRACTOR_BUILDER", "Contractor / Builder"},
                    {"OPERATE_DEVELOP_PROPERTY","Operate / Develop Property"},
                    {"GENERAL_MANAGEMENT", "General Management"},
                    {"SALES_MARKETING", "Sales & Marketing" },
                    {"OTHER", "Other"}
			};
		}

        #endregion
	}
}
