using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalmeNo.Dialogs;
using RalmeNo.Utilities;
using System.ComponentModel;
using System.Xml.Serialization;

namespace RalmeNo.Export
{
    /// <summary>
    /// This is a plain holder for one schedule name with no change notification.
    /// </summary>
    public class ViewScheduleNameList
    {
        private string mViewscheduleName;

        public string ViewscheduleName
        {
            get
            {
                return this.mViewscheduleName;
            }
            set
            {
                this.mViewscheduleName = value;
            }
        }
    }

    /// <summary>
    /// This describes one category row of the report. BuiltInCategories holds the category as text,
    /// not as an enum value.
    /// </summary>
    [Serializable]
    public class ProjectInfoCategoryList
    {
        private string mName;
        /// <summary>
        /// No property of this class raises a change notification, so a selection changed in code
        /// is not pushed to controls already bound to the row.
        /// </summary>
        private bool mIsSelectedName;
        private string mBuiltInCategories;
        private string mSelscheduleName;
        private bool mIsEditable;

        public string Name
        {
            get
            {
                return this.mName;
            }
            set
            {
                this.mName = value;
            }
        }
        public bool IsSelectedName
        {
            get
            {
                return this.mIsSelectedName;
            }
            set
            {
                this.mIsSelectedName = value;
            }
        }
        public string BuiltInCategories
        {
            get
            {
                return this.mBuiltInCategories;
            }
            set
            {
                // Any text is stored here, including null. Nothing checks that it names an
                // existing category.
                this.mBuiltInCategories = value;
            }
        }

        public string SelscheduleName
        {
            get
            {
                return this.mSelscheduleName;
            }
            set
            {
                this.mSelscheduleName = value;
            }
        }
        public bool IsEditable
        {
            get
            {
                return this.mIsEditable;
            }
            set
            {
                this.mIsEditable = value;
            }
        }
    }


    /// <summary>
    /// This holds the report settings and field values. The Is* flags select which fields go into
    /// the report, and the string properties hold their values.
    /// </summary>
    [Serializable]
    public class ProjectReportInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Runtime serialization reads and writes these fields directly, so the property setters
        /// and their notifications do not run when an instance is restored.
        /// </summary>
        private bool mIsTitle;
        private bool mIsDate;
        private bool mIsAuthor;
        private bool mIsCompany;
        private bool mIsProject;
        private bool mIsLocation;
        private bool mIsGrossBuildingArea;
        private bool mIsProjectBudget;
        private bool mIsBuildingType;
        private bool mIsExporttoExcel;
        private bool mIsExporttoPdf;
        private bool mIsExportButtonEnable;
        private bool mIsSaveReportEnable;
        private bool mIsClient;
        private bool mIsExporttoExcelCheckbox;
        private bool mIsExporttoPdfCheckbox;
        private string mTitle;
        private string mDate;
        private string mAuthor;
        private string mCompany;
        private string mProject;
        private string mLocation;
        private string mReportImage;
        private string mGrossBuildingAreaValue;
        private string mGrossBuildingAreaUnit;
        private string mProjectBudget;
        private string mBuildingType;
        private string mClientName;
        private string mExportedReportsWillbefolderName;
        private List<TreeViewKey> mlTreeViewKey;
        /// <summary>
        /// The element type is marked [Serializable], which runtime serialization of this class
        /// needs for the list's contents.
        /// </summary>
        private List<ProjectInfoCategoryList> mProjectInfoCategoryList;
        /// <summary>
        /// The category list starts empty rather than null, so callers can add to it at once.
        /// lTreeViewKey, by contrast, stays null until it is assigned.
        /// </summary>
        public ProjectReportInfo()
        {
            // Going through the setter calls OnPropertyChanged, but no handler can be attached
            // yet, so nothing is raised.
            lProjectInfoCategoryList = new List<ProjectInfoCategoryList>();
        }
        public bool IsTitle
        {
            get
            {
                return this.mIsTitle;
            }
            set
            {
                // Every setter in this class raises the notification on each assignment, even when
                // the new value equals the old one.
                this.mIsTitle = value;
                this.OnPropertyChanged("IsTitle");
            }
        }
        public bool IsDate
        {
            get
            {
                return this.mIsDate;
            }
            set
            {
                this.mIsDate = value;
                this.OnPropertyChanged("IsDate");
            }
        }
        public bool IsAuthor
        {
            get
            {
                return this.mIsAuthor;
            }
            set
            {
                this.mIsAuthor = value;
                this.OnPropertyChanged("IsAuthor");
            }
        }
        public bool IsCompany
        {
            get
            {
                return this.mIsCompany;
            }
            set
            {
                this.mIsCompany = value;
                this.OnPropertyChanged("IsCompany");
            }
        }
        public bool IsProject
        {
            get
            {
                return this.mIsProject;
            }
            set
            {
                this.mIsProject = value;
                this.OnPropertyChanged("IsProject");
            }
        }
        public bool IsLocation
        {
            get
            {
                return this.mIsLocation;
            }
            set
            {
                this.mIsLocation = value;
                this.OnPropertyChanged("IsLocation");
            }
        }
        public bool IsGrossBuildingArea
        {
            get
            {
                return this.mIsGrossBuildingArea;
            }
            set
            {
                this.mIsGrossBuildingArea = value;
                this.OnPropertyChanged("IsGrossBuildingArea");
            }
        }
        public bool IsProjectBudget
        {
            get
            {
                return this.mIsProjectBudget;
            }
            set
            {
                this.mIsProjectBudget = value;
                this.OnPropertyChanged("IsProjectBudget");
            }
        }
        public bool IsBuildingType
        {
            get
            {
                return this.mIsBuildingType;
            }
            set
            {
                this.mIsBuildingType = value;
                this.OnPropertyChanged("IsBuildingType");
            }
        }
        public bool IsExporttoExcel
        {
            get
            {
                return this.mIsExporttoExcel;
            }
            set
            {
                // This flag and IsExporttoExcelcheckbox have separate fields. Setting one never
                // changes or notifies the other, and the same holds for the Pdf pair.
                this.mIsExporttoExcel = value;
                this.OnPropertyChanged("IsExporttoExcel");
            }
        }
        public bool IsExporttoPdf
        {
            get
            {
                return this.mIsExporttoPdf;
            }
            set
            {
                this.mIsExporttoPdf = value;
                this.OnPropertyChanged("IsExporttoPdf");
            }
        }
        public string Title
        {
            get
            {
                return this.mTitle;
            }
            set
            {
                this.mTitle = value;
                this.OnPropertyChanged("Title");
            }
        }
        public string Date
        {
            get
            {
                return this.mDate;
            }
            set
            {
                // Date is kept as text, like the area value and the budget. Nothing here parses or
                // checks its format, so any string or null is accepted.
                this.mDate = value;
                this.OnPropertyChanged("Date");
            }
        }
        public string Author
        {
            get
            {
                return this.mAuthor;
            }
            set
            {
                this.mAuthor = value;
                this.OnPropertyChanged("Author");
            }
        }
        public string Company
        {
            get
            {
                return this.mCompany;
            }
            set
            {
                this.mCompany = value;
                this.OnPropertyChanged("Company");
            }
        }
        public string Project
        {
            get
            {
                return this.mProject;
            }
            set
            {
                this.mProject = value;
                this.OnPropertyChanged("Project");
            }
        }
        public string Location
        {
            get
            {
                return this.mLocation;
            }
            set
            {
                this.mLocation = value;
                this.OnPropertyChanged("Location");
            }
        }
        public string ReportImage
        {
            get
            {
                return this.mReportImage;
            }
            set
            {
                this.mReportImage = value;
                this.OnPropertyChanged("ReportImage");
            }
        }
        public string GrossBuildingAreaValue
        {
            get
            {
                return this.mGrossBuildingAreaValue;
            }
            set
            {
                this.mGrossBuildingAreaValue = value;
                this.OnPropertyChanged("GrossBuildingAreaValue");
            }
        }
        public string GrossBuildingAreaUnit
        {
            get
            {
                return this.mGrossBuildingAreaUnit;
            }
            set
            {
                // The unit is stored apart from GrossBuildingAreaValue. Changing one raises a
                // notification for that property only.
                this.mGrossBuildingAreaUnit = value;
                this.OnPropertyChanged("GrossBuildingAreaUnit");
            }
        }
        public string ProjectBudget
        {
            get
            {
                return this.mProjectBudget;
            }
            set
            {
                this.mProjectBudget = value;
                this.OnPropertyChanged("ProjectBudget");
            }
        }
        public string BuildingType
        {
            get
            {
                return this.mBuildingType;
            }
            set
            {
                this.mBuildingType = value;
                this.OnPropertyChanged("BuildingType");
            }
        }
        public string ClientName
        {
            get
            {
                return this.mClientName;
            }
            set
            {
                this.mClientName = value;
                this.OnPropertyChanged("ClientName");
            }
        }
        public string ExportedReportsWillbefolderName
        {
            get
            {
                return this.mExportedReportsWillbefolderName;
            }
            set
            {
                // The folder name is stored as given. Nothing here checks, trims or builds a path
                // from it.
                this.mExportedReportsWillbefolderName = value;
                this.OnPropertyChanged("ExportedReportsWillbefolderName");
            }
        }
        public bool IsExportButtonEnable
        {
            get
            {
                return this.mIsExportButtonEnable;
            }
            set
            {
                this.mIsExportButtonEnable = value;
                this.OnPropertyChanged("IsExportButtonEnable");
            }
        }
        /// <summary>
        /// The property name differs from its field, mIsSaveReportEnable. The notification uses the
        /// property name, which is what bindings need.
        /// </summary>
        public bool IsSaveReportbuttonEnable
        {
            get
            {
                return this.mIsSaveReportEnable;
            }
            set
            {
                this.mIsSaveReportEnable = value;
                this.OnPropertyChanged("IsSaveReportbuttonEnable");
            }
        }
        public bool IsClient
        {
            get
            {
                return this.mIsClient;
            }
            set
            {
                this.mIsClient = value;
                this.OnPropertyChanged("IsClient");
            }
        }
        public bool IsExporttoExcelcheckbox
        {
            get
            {
                return this.mIsExporttoExcelCheckbox;
            }
            set
            {
                this.mIsExporttoExcelCheckbox = value;
                // The string matches the property name, with its lower-case "checkbox", not the
                // field name. A binding only refreshes when the names match exactly, so renaming
                // the property means changing this string too.
                this.OnPropertyChanged("IsExporttoExcelcheckbox");
            }
        }
        public bool IsExporttopdfCheckbox
        {
            get
            {
                return this.mIsExporttoPdfCheckbox;
            }
            set
            {
                this.mIsExporttoPdfCheckbox = value;
                // The lower-case "pdf" follows the property name, not the field. This string has
                // to change along with any rename of the property.
                this.OnPropertyChanged("IsExporttopdfCheckbox");
            }
        }
        /// <summary>
        /// This setter raises no change notification, so replacing the list is not seen by existing
        /// bindings.
        /// </summary>
        public List<TreeViewKey> lTreeViewKey
        {
            get
            {
                return this.mlTreeViewKey;
            }
            set
            {
                this.mlTreeViewKey = value;
            }
        }


        /// <summary>
        /// Only replacing the list raises a notification. Adding to or removing from the list does
        /// not.
        /// </summary>
        public List<ProjectInfoCategoryList> lProjectInfoCategoryList
        {
            get
            {
                return this.mProjectInfoCategoryList;
            }
            set
            {
                this.mProjectInfoCategoryList = value;
                // A list assigned here replaces the one made in the constructor. Code that still
                // holds the old reference keeps editing a list this object no longer uses.
                this.OnPropertyChanged("lProjectInfoCategoryList");
            }
        }
        // Declare the event 
        // (kept out of report files, which name only the types their binder accepts)
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        // Create the OnPropertyChanged method to raise the event 
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // The null check skips raising the event when nothing is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
