/*
 * Holds editable project info in which the address is one plain string rather than a parsed
 * object. Each setter compares the incoming text exactly with its field's label, such as "Project
 * Status", and stores an empty string on a match, so unchanged labels export as blank; any other
 * text, including the empty string, is kept.
 */
namespace RalmeNo.Export
{
    public class SweetsProjectInfo
    {
        #region Properies

        private string _projectName;
        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                // A null value throws NullReferenceException at Equals instead of being stored.
                if (value.Equals("Project Name"))
                {
                    value = string.Empty;
                }
                _projectName = value;
            }
        }

        private string _projectNumber;
        public string ProjectNumber
        {
            get { return _projectNumber;}
            set 
            {
                if (value.Equals("Project Number"))
                {
                    value = string.Empty;
                }
                _projectNumber = value;
            }
        }

        private string _projectAddress;
        public string ProjectAddress
        {
            get { return _projectAddress; }
            set
            {
                // The address label is "Enter address here", so only that exact phrase is cleared;
                // "enter address here" or a padded copy is kept as typed.
                if (value.Equals("Enter address here"))
                {
                    value = string.Empty;
                }
                _projectAddress = value;
            }
        }

        private string _projectStatus;
        public string ProjectStatus
        {
            get { return _projectStatus; }
            set
            {
                if (value.Equals("Project Status"))
                {
                    value = string.Empty;
                }
                _projectStatus = value;
            }
        }

        private string _clientName;
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                // Cleared only for the literal "Owner", the same rule as
                // SweetsProjectData.ClientName.
                if(value.Equals("Owner"))
                {
                    value = string.Empty;
                }
                _clientName = value;
            }
        }

        private string _projectIssueDate;
        public string ProjectIssueDate
        {
            get { return _projectIssueDate; }
            set
            {
                if (value.Equals("Issue Date"))
                {
                    value = string.Empty;
                }
                _projectIssueDate = value;
            }
        }

        /// <summary>
        /// Same label rule as SweetsProjectData.ProjectBudget: "Project Budget" is cleared,
        /// "Budget" is kept.
        /// </summary>
        private string _Projectbudget;
        public string ProjectBudget
        {
            get { return _Projectbudget; }
            set
            {
                if (value.Equals("Project Budget"))
                {
                    value = string.Empty;
                }
                _Projectbudget = value;
            }
        }

        #endregion
    }
}
