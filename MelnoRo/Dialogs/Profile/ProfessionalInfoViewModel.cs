/*
 * Holds the professional part of a user profile for editing: a firm type and an industry role,
 * each stored as a code picked from a fixed code-to-label dictionary, plus project-type and
 * license checkboxes kept in two nested view models. Values come in from an AccountTO through the
 * account constructor. They go back out through PopulateAccount, which writes the same codes the
 * nested list constructors read, so saving and reloading keeps each choice. An edit session calls
 * SaveState to take a snapshot, then CancelChanges to restore it; IsDirty compares against that
 * snapshot. Validate fills bound error strings for missing selections.
 */
using System.Collections.Generic;
using MelnoRo.DataAccess.DataTransferObjects;
using RalmeNo.Utilities;

namespace MelnoRo.Dialogs.Profile
{
    /// <summary>
    /// Each property setter calls ViewModelBase.OnPropertyChanged only when the new value differs,
    /// so assigning an equal value notifies no binding.
    /// </summary>
    public class ProfessionalInfoViewModel : ViewModelBase, INavigable
    {
        
        /// <summary>
        /// Snapshot made by SaveState. It is null before the first SaveState and after
        /// CancelChanges, and IsDirty reads null as no changes.
        /// </summary>
        private ProfessionalInfoViewModel _memento;
        /// <summary>
        /// Keys are the codes stored on the account and values are the text shown. The constructor
        /// fills both maps once.
        /// </summary>
        private Dictionary<string, string> _FirmTypeList;
        private Dictionary<string, string> _IndustryRoleList;
        /// <summary>
        /// These hold codes, not labels. An empty string means nothing is chosen, which Validate
        /// reports.
        /// </summary>
        private string _FirmType = string.Empty, _IndustryRole = string.Empty;

        /// <summary>
        /// Starts with every box unchecked, so a new profile has no project types or licenses until
        /// the account constructor replaces these objects.
        /// </summary>
        private ProjectTypesViewModel _ProjectTypes = new ProjectTypesViewModel();
        private LicensesViewModel _Licences = new LicensesViewModel();

        private string _CompanyTypeErrorString= string.Empty, _IndustryRoleErrorString = string.Empty;

        /// <summary>
        /// Every instance loads both lists, including the snapshot built in SaveState, so
        /// FormattedFirmType and FormattedIndustryRole can look up codes on any of them.
        /// </summary>
        public ProfessionalInfoViewModel()
        {
            LoadFirmTypes();
            LoadIndustryRoles();
        }

        /// <summary>
        /// Chains to the default constructor first, so the lists exist. Fields are assigned
        /// directly, so construction raises no change. The two arrays are copied into lists for the
        /// nested constructors, and a null array makes the List constructor throw
        /// ArgumentNullException.
        /// </summary>
        public ProfessionalInfoViewModel(AccountTO account)
            : this()
        {
            _FirmType = account.CompanyType;
            _IndustryRole = account.IndustryRole;
            _ProjectTypes = new ProjectTypesViewModel(new List<string>(account.ProjectPreferences));
            _Licences = new LicensesViewModel(new List<string>(account.LicenseCertifications));
        }

        #region Public methods

        /// <summary>
        /// Builds a separate snapshot with its own nested objects and copies each checkbox value
        /// one by one, so later edits to the live ProjectTypes or Licences do not reach the
        /// snapshot. Calling it again replaces the earlier snapshot.
        /// </summary>
        public void SaveState()
        {
            _memento = MemberwiseClone() as ProfessionalInfoViewModel;

            _memento = new ProfessionalInfoViewModel();
            _memento._FirmType = _FirmType;
            _memento.IndustryRole = IndustryRole;
            _memento.ProjectTypes = new ProjectTypesViewModel();
            _memento.ProjectTypes.Commercial = ProjectTypes.Commercial;
            _memento.ProjectTypes.Industrial = ProjectTypes.Industrial;
            _memento.ProjectTypes.Institutional = ProjectTypes.Institutional;
            _memento.ProjectTypes.MFHR = ProjectTypes.MFHR;
            _memento.ProjectTypes.MFLR = ProjectTypes.MFLR;
            _memento.ProjectTypes.SingleFamily = ProjectTypes.SingleFamily;
            _memento.Licences = new LicensesViewModel();
            _memento.Licences.Architect = Licences.Architect;
            _memento.Licences.Engineer = Licences.Engineer;
            _memento.Licences.Operator = Licences.Operator;
            _memento.Licences.Tradesman = Licences.Tradesman;
        }

        /// <summary>
        /// Needs a snapshot from SaveState; with _memento null, the first line throws
        /// NullReferenceException. Values are restored through the public properties, so each one
        /// that differs raises its change. The snapshot is then dropped, so IsDirty returns false
        /// until the next SaveState.
        /// </summary>
        public void CancelChanges()
        {
            this.FirmType = _memento._FirmType;
            this.IndustryRole = _memento._IndustryRole;

            // Takes the snapshot's own ProjectTypes and Licences objects, so after a cancel the
            // live model holds them rather than copies. The properties raise their change, so
            // bound views show the restored values.
            this.ProjectTypes = _memento._ProjectTypes;
            this.Licences = _memento._Licences;

            this._memento = null;
        }

        /// <summary>
        /// Validates the data on the professional information page
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // Both messages are cleared first, so a field that has been filled in loses its old
            // message. Both checks always run, so both messages can show at once. Only emptiness
            // is checked: any non-empty code passes, even one missing from the lists.
            bool hasError = false;

            CompanyTypeErrorString = string.Empty;
            IndustryRoleErrorString = string.Empty;

            if (string.IsNullOrEmpty(_FirmType))
            {
                CompanyTypeErrorString = "Please select a type for your firm.";
                hasError = true;
            }

            if (string.IsNullOrEmpty(_IndustryRole))
            {
                IndustryRoleErrorString = "Please select an industry role for your firm.";
                hasError = true;
            }

            return !hasError;
        }

        /// <summary>
        /// Only the current values are compared with the snapshot. For example, after SaveState
        /// with ENGINEERING_FIRM, switching to OTHERS and back again gives false.
        /// </summary>
        public bool IsDirty()
        {
            if (_memento == null)
            {
                return false;
            }

            // SaveState copies ProjectTypes and Licences into other objects, so they are compared
            // by their summaries, which name each checked box.
            return _FirmType != _memento._FirmType || _IndustryRole != _memento._IndustryRole
                || _ProjectTypes.ToString() != _memento._ProjectTypes.ToString() || _Licences.ToString() != _memento._Licences.ToString();
        }
        #endregion
           
        #region Properties

        public Dictionary<string, string> FirmTypeList
        {
            get { return _FirmTypeList; }
            set
            {
                if (_FirmTypeList != value)
                {
                    _FirmTypeList = value;
                    OnPropertyChanged("FirmTypeList");
                }
            }
        }

        /// <summary>
        /// Maps the stored code to its label; for example, ENGINEERING_FIRM gives Engineering Firm.
        /// An empty or unlisted code makes the Dictionary indexer throw KeyNotFoundException, so
        /// read this only once a listed code is chosen.
        /// </summary>
        public string FormattedFirmType
        {
            get
            {
                return FirmTypeList[_FirmType];
            }
        }

        public string FirmType
        {
            get { return _FirmType; }
            set
            {
                if (value != _FirmType)
                {
                    _FirmType = value;
                    OnPropertyChanged("FirmType");
                }
            }
        }

        public Dictionary<string, string> IndustryRoleList
        {
            get { return _IndustryRoleList; }
            set
            {
                if (_IndustryRoleList != value)
                {
                    _IndustryRoleList = value;
                    OnPropertyChanged("IndustryRoleList");
                }
            }
        }

        /// <summary>
        /// Same lookup against IndustryRoleList; for example, SALES_MARKETING gives Sales &amp;
        /// Marketing. An empty or unlisted code throws KeyNotFoundException.
        /// </summary>
        public string FormattedIndustryRole
        {
            get
            {
                return IndustryRoleList[_IndustryRole];
            }
        }

        public string IndustryRole
        {
            get { return _IndustryRole; }
            set 
            {
                if (value != _IndustryRole)
                {
                    _IndustryRole= value;
                    OnPropertyChanged("IndustryRole");
                }
            }
        }

        /// <summary>
        /// The setter compares references, so assigning a different object with identical
        /// checkboxes still raises the change. CancelChanges relies on this to refresh bindings.
        /// </summary>
        public ProjectTypesViewModel ProjectTypes
        {
            get
            {
                return _ProjectTypes;
            }
            set
            {
                if (value != _ProjectTypes)
                {
                    _ProjectTypes = value;
                    OnPropertyChanged("ProjectTypes");
                }
            }
        }

        public LicensesViewModel Licences
        {
            get
            {
                return _Licences;
            }
            set
            {
                if (value != _Licences)
                {
                    _Licences = value;
                    OnPropertyChanged("Licences");
                }
            }
        }
        public string CompanyTypeErrorString
        {
            get { return _CompanyTypeErrorString; }
            set
            {
                if (value != _CompanyTypeErrorString)
                {
                    _CompanyTypeErrorString = value;
                    OnPropertyChanged("CompanyTypeErrorString");
                }
            }
        }

        public string IndustryRoleErrorString
        {
            get { return _IndustryRoleErrorString; }  
            set
            {
                if (value != _IndustryRoleErrorString)
                {
                    _IndustryRoleErrorString = value;
                    OnPropertyChanged("IndustryRoleErrorString");
                }
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each code may appear only once. Assigning
        /// through the property raises FirmTypeList's change.
        /// </summary>
        private void LoadFirmTypes()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            list.Add("ARCHITECT_DESIGN_FIRM", "Architect/Design Firm");
            list.Add("CONSTRUCTION_BUILD_FIRM", "Construction/Build Firm");
            list.Add("ENGINEERING_FIRM", "Engineering Firm");
            list.Add("REAL_ESTATE_BUILDING_OWNER_GOVERNMENT_DEVELOPER", "Real Estate / Building Owner / Government / Developer");
            list.Add("MANUFACTURER_OF_BUILDING_PRODUCTS_EQUIPMENT", "Manufacturer of Building Products / Equipment");
            list.Add("DISTRIBUTOR_WHOLESALER_RETAILER", "Distributor / Wholesale / Retail");
            list.Add("FINANCE_INSURER", "Finance / Insurance");
            list.Add("OTHERS", "Others");

            FirmTypeList = list;
        }

        private void LoadIndustryRoles()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            list.Add("ARCHITECTURE_DESIGN", "Architecture / Design (including Mgmt & Staff)");
            list.Add("ENGINEERING", "Engineering");
            list.Add("CONTRACTOR_BUILDER", "Contractor / Builder");
            list.Add("OPERATE_DEVELOP_PROPERTY", "Operate / Develop Property");
            list.Add("GENERAL_MANAGEMENT", "General Management");
            list.Add("SALES_MARKETING", "Sales & Marketing");
            list.Add("OTHER", "Other");

            IndustryRoleList = list;
        }

        #endregion

        /// <summary>
        /// Overwrites CompanyType, IndustryRole, ProjectPreferences and LicenseCertifications on
        /// the given account. Each checked box adds its code in a fixed order; for example,
        /// Commercial plus SingleFamily gives COMMERCIAL, SINGLE_FAMILY. No checked boxes give an
        /// empty array, not null.
        /// </summary>
        internal void PopulateAccount(AccountTO result)
        {
            result.CompanyType = FirmType;
            result.IndustryRole = IndustryRole;


            List<string> projectTypes = new List<string>();

            if (this.ProjectTypes.Commercial)
            {
                projectTypes.Add("COMMERCIAL");
            }

            if (this.ProjectTypes.Industrial)
            {
                projectTypes.Add("INDUSTRIAL");
            }

            if (this.ProjectTypes.Institutional)
            {
                projectTypes.Add("INSTITUTIONAL");
            }

            if (this.ProjectTypes.MFHR)
            {
                projectTypes.Add("MULTI_FAMILY_HIGH_RISE");
            }

            if (this.ProjectTypes.MFLR)
            {
                projectTypes.Add("MULTI_FAMILY_LOW_RISE");
            }

            if (this.ProjectTypes.SingleFamily)
            {
                projectTypes.Add("SINGLE_FAMILY");
            }
            result.ProjectPreferences = projectTypes.ToArray();

            // These are the codes the LicensesViewModel list constructor reads back; for example,
            // Tradesman is written as TRADESMAN.
            List<string> licenses = new List<string>();
            if (this.Licences.Architect)
            {
                licenses.Add("ARCHITECT");
            }

            if (this.Licences.Operator)
            {
                licenses.Add("OPERATOR");
            }

            if (this.Licences.Engineer)
            {
                licenses.Add("ENGINEER");
            }

            if (this.Licences.Tradesman)
            {
                licenses.Add("TRADESMAN");
            }

            result.LicenseCertifications = licenses.ToArray();


            // An account without demographic answers gets these fixed ones; its own answers stay.
            result.Demographics = result.Demographics ?? new List<DemographicTO>()
            {
                new DemographicTO{ DemographicType= "FIRM_REVENUE", Response="5 Mil - 15 Mil"},
                new DemographicTO{ DemographicType="AVERAGE_PROJECT_SIZE",Response="1 Mil - 10 Mil"},
                new DemographicTO{ DemographicType="NUMBER_OF_ACTIVE_PROJECTS_ANNUALLY",Response="5 - 25"},
                new DemographicTO{ DemographicType="NUMBER_OF_ARCHITECTS_ON_STAFF",Response="5 - 10"},
                new DemographicTO{ DemographicType="NUMBER_OF_EMPLOYEES",Response="10 -25"},
                new DemographicTO{ DemographicType="NUMBER_OF_ENGINEERS_ON_STAFF",Response="5 - 10"}
            }.ToArray();

            
        }
    }

    #region ProjectTypesViewModel class

    /// <summary>
    /// Six project-type checkboxes. The list constructor turns account codes into flags, and
    /// ToString turns the flags into readable text.
    /// </summary>
    public class ProjectTypesViewModel : ViewModelBase
    {
        #region Member Variables

        private bool _Commercial, _Industrial, _Institutional, _MFHR, _MFLR, _SingleFamily;


        #endregion
        #region Constructor

        public ProjectTypesViewModel()
        {
        }

        /// <summary>
        /// Each flag is set when its code is in the list. Unknown codes are ignored, and a repeated
        /// code changes nothing. Fields are set directly, so no change is raised.
        /// </summary>
        public ProjectTypesViewModel(List<string> list)
        {
            this._Commercial = list.Contains("COMMERCIAL");
            this._Industrial = list.Contains("INDUSTRIAL");
            this._Institutional = list.Contains("INSTITUTIONAL");
            this._MFHR = list.Contains("MULTI_FAMILY_HIGH_RISE");
            this._MFLR = list.Contains("MULTI_FAMILY_LOW_RISE");
            this._SingleFamily = list.Contains("SINGLE_FAMILY");
        }

        #endregion

        #region Properties

        public bool Commercial
        {
            get { return _Commercial; }
            set
            {
                if (value != _Commercial)
                {
                    _Commercial = value;
                    OnPropertyChanged("Commercial");
                }
            }
        }

        public bool Industrial
        {
            get { return _Industrial; }
            set
            {
                if (value != _Industrial)
                {
                    _Industrial = value;
                    OnPropertyChanged("Industrial");
                }
            }
        }

        public bool Institutional
        {
            get { return _Institutional; }
            set
            {
                if (value != _Institutional)
                {
                    _Institutional = value;
                    OnPropertyChanged("Institutional");
                }
            }
        }

        public bool MFHR
        {
            get { return _MFHR; }
            set
            {
                if (value != _MFHR)
                {
                    _MFHR = value;
                    OnPropertyChanged("MFHR");
                }
            }
        }

        public bool MFLR
        {
            get { return _MFLR; }
            set
            {
                if (value != _MFLR)
                {
                    _MFLR = value;
                    OnPropertyChanged("MFLR");
                }
            }
        }

        public bool SingleFamily
        {
            get { return _SingleFamily; }
            set
            {
                if (value != _SingleFamily)
                {
                    _SingleFamily = value;
                    OnPropertyChanged("SingleFamily");
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds a comma-separated summary in a fixed order; for example, Industrial plus MFLR
        /// gives "industrial, multi-family/low-rise", and no checked boxes give an empty string.
        /// IsDirty and the review screen both read it.
        /// </summary>
        public override string ToString()
        {
            List<string> list = new List<string>();
            if (this._Commercial)
            {
                list.Add("commercial");
            }

            if (this._Industrial)
            {
                list.Add("industrial");
            }

            if (this._Institutional)
            {
                list.Add("institutional");
            }

            if (this._MFHR)
            {
                list.Add("multi-family/high-rise");
            }

            if (this._MFLR)
            {
                list.Add("multi-family/low-rise");
            }

            if (this._SingleFamily)
            {
                list.Add("single family");
            }

            return string.Join(", ", list);
        }
    }

    #endregion

    #region LicensesViewModel class

    /// <summary>
    /// Four license checkboxes, converted to and from account codes the same way as
    /// ProjectTypesViewModel.
    /// </summary>
    public class LicensesViewModel : ViewModelBase
    {
        #region Member Variables

        private bool _Architect, _Operator, _Engineer, _Tradesman;


        #endregion
        #region Constructor

        public LicensesViewModel()
        {
        }

        /// <summary>
        /// Unknown codes are ignored, and fields are set directly without raising changes.
        /// </summary>
        public LicensesViewModel(List<string> list)
        {
            this._Architect = list.Contains("ARCHITECT");
            this._Operator = list.Contains("OPERATOR");
            this._Engineer = list.Contains("ENGINEER");
            this._Tradesman = list.Contains("TRADESMAN");
        }

        #endregion

        #region Properties

        public bool Architect
        {
            get { return _Architect; }
            set
            {
                if (value != _Architect)
                {
                    _Architect = value;
                    OnPropertyChanged("Architect");
                }
            }
        }

        public bool Operator
        {
            get { return _Operator; }
            set
            {
                if (value != _Operator)
                {
                    _Operator = value;
                    OnPropertyChanged("Operator");
                }
            }
        }

        public bool Engineer
        {
            get { return _Engineer; }
            set
            {
                if (value != _Engineer)
                {
                    _Engineer = value;
                    OnPropertyChanged("Engineer");
                }
            }
        }

        public bool Tradesman
        {
            get { return _Tradesman; }
            set
            {
                if (value != _Tradesman)
                {
                    _Tradesman = value;
                    OnPropertyChanged("Tradesman");
                }
            }
        }
        #endregion

        /// <summary>
        /// Tradesman is shown as "contractor"; for example, Architect plus Tradesman gives
        /// "architect, contractor".
        /// </summary>
        public override string ToString()
        {
            List<string> list = new List<string>();
            if (this._Architect)
            {
                list.Add("architect");
            }

            if (this._Operator)
            {
                list.Add("operator");
            }

            if (this._Engineer)
            {
                list.Add("engineer");
            }

            if (this._Tradesman)
            {
                list.Add("contractor");
            }
            return string.Join(", ", list);
        }
    }

    #endregion
}
