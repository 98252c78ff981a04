/*
 * Holds project-level data for export, including organization details and an address object. Most
 * project fields filter their input: a setter given exactly its field's label text, such as
 * "Project Name", stores an empty string instead, so a label copied in unchanged is stored as
 * empty.
 */
using System;
namespace RalmeNo.Export
{
    public class SweetsProjectData
    {
        #region Properties

        public string OrganizationName { get; set; }
        public string OrganizationDescription { get; set; }
        public string BuildingName { get; set; }
        public string Auther { get; set; }

        private string _projectName;
        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                // Equals here is exact and case-sensitive: "Project Name" becomes empty, "project
                // name" is kept. Calling Equals on a null value throws NullReferenceException, so
                // these setters do not accept null.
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
            get { return _projectNumber; }
            set
            {
                if (value.Equals("Project Number"))
                {
                    value = string.Empty;
                }
                _projectNumber = value;
            }
        }

        /// <summary>
        /// When built with its string constructor, this object splits one address string into
        /// street, city, state and zip.
        /// </summary>
        public SweetsProjectDataAddress ProjectAddress { get; set; }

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
                // The label matched here is "Owner", so "Owner" alone becomes empty while "Owner
                // A" is stored as given.
                if (value.Equals("Owner"))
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
        /// Unlike the neighbouring project fields, this one has no label filter and accepts null.
        /// </summary>
        public string ProjectUniquId { get; set; }

        private string _ProjectBudget;
        public string ProjectBudget
        {
            get { return _ProjectBudget; }
            set
            {
                if (value.Equals("Project Budget"))
                {
                    value = string.Empty;
                }
                _ProjectBudget = value;
            }
        }

        #endregion
    }
}
