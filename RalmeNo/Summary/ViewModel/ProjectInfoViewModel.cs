/*
 * Gives a report view a bindable snapshot of the active Revit document's project information, plus
 * values supplied by the caller. The constructor copies each ProjectInformation field in its own
 * try block, so a failing read leaves only that field null. It then stores the cover image, area,
 * building type, budget and a formatted budget-used percentage, and finally the eight boolean
 * flags. Every public property raises PropertyChanged with its own name on each set, through
 * OnPropertyChanged, so WPF bindings refresh when a value changes after construction.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;



namespace RalmeNo.Summary.ViewModel
{
    public class ProjectInfoViewModel : INotifyPropertyChanged
    {
        private string mTitleName;
        private string mDate;
        private string mLocation;
        private string mAuthor;
        private string mCompany;
        private string mProjectName;
        private string mClientName;
   
        private string mGrossBuildingAreaValue;
        private string mGrossBuildingAreaUnit;
        private string mBuildingTypeText;
        private string mProjectBudget;


        /// <summary>
        /// Null until a non-empty cover image path loads successfully in the constructor.
        /// </summary>
        private System.Windows.Media.ImageSource mCoverImage;
        private bool mIsTitle;
        private bool mIsProjectName;
        private bool mIsDate;
        private bool mIsAuthor;
        private bool mIsLocation;


        private bool mIsGrossbuildingArea;
        private bool mIsBuildingType;
        private bool mIsProjectBudget;

        /// <summary>
        /// Budget-used value, already formatted as text with two decimals and a percent sign.
        /// </summary>
        private string mProjectbudgetUsed;


        public ProjectInfoViewModel(ExternalCommandData commandData,
           string coverImage, string grossBuildingAreaValue, string grossBuildingAreaUnit, string buildingType, string projectbudget, bool _IsTitle, bool _IsProjectName, bool _IsDate, bool _IsAuthor, bool _IsLocation,
            bool _IsGrossBuildingArea, bool _IsBuildingType, bool _IsProjectBudget, decimal CostinPercentageused)
        {

            var uiapp = commandData.Application;
            var doc = uiapp.ActiveUIDocument.Document;
            var Pr = doc.ProjectInformation;
            // When ProjectInformation is null, every text field stays null, including the area,
            // building type, budget and percentage values passed in, since those are stored only
            // inside this block; the flags below are set either way.
            if (Pr != null)
            {
                try { mTitleName = Pr.BuildingName; }
                catch (Exception)
                {
                }
                try { mDate = Pr.IssueDate; }
                catch (Exception) { }
                try
                {
                    // Matches CRLF, a lone CR or a lone LF and turns each into one space, so
                    // "Line1\r\nLine2" becomes "Line1 Line2". A null Address makes Regex.Replace
                    // throw, which leaves Location null.
                    var location = Regex.Replace(Pr.Address, @"\r\n?|\n", " ");
                    mLocation = location;
                }
                catch (Exception) { }


                try
                { mAuthor = Pr.Author; }
                catch (Exception) { }
                try { mCompany = Pr.OrganizationName; }
                catch (Exception) { }
                try { mProjectName = Pr.Name; }
                catch (Exception) { }
                try { mClientName = Pr.ClientName; }
                catch (Exception) { }


                try
                {
                    if (!String.IsNullOrEmpty(coverImage))
                    {
                        var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                        bitmap.BeginInit();
                        // OnLoad reads the whole image during EndInit, so the file is not kept
                        // open afterwards. IgnoreImageCache makes a reused path reload from disk
                        // instead of returning an earlier cached image.
                        bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        bitmap.CreateOptions =
                            System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                        // RelativeOrAbsolute accepts both full and relative paths; a malformed
                        // path throws here, and the catch below leaves CoverImage null.
                        bitmap.UriSource = new Uri(coverImage, UriKind.RelativeOrAbsolute);
                        bitmap.EndInit();
                        CoverImage = bitmap;
                        
                    }

                }
                catch (Exception)
                {
                }

                try
                {
                    mGrossBuildingAreaValue = grossBuildingAreaValue;
                }
                catch (Exception) { }
                try
                {
                    mGrossBuildingAreaUnit = grossBuildingAreaUnit;
                }
                catch (Exception) { }
                try
                {
                    mBuildingTypeText = buildingType;
                }
                catch (Exception) { }
                try
                {
                    mProjectBudget = projectbudget;
                }
                catch (Exception) { }
                try
                {
                    // The percent sign is literal text outside the format item, so the value is
                    // not multiplied by 100: 12.5 becomes "12.50%" and 0.456 becomes "0.46%". The
                    // decimal separator follows the current culture.
                    mProjectbudgetUsed=String.Format("{0:0.00}%", CostinPercentageused);

                }
                catch (Exception) { }

            }

            // The flags are assigned through their properties, but no handler can be attached
            // while the constructor runs, so no notification reaches a view here.
            IsTitle = _IsTitle;
            IsProjectName = _IsProjectName;
            IsDate = _IsDate;
            IsAuthor = _IsAuthor;
            IsLocation = _IsLocation;

            IsGrossbuildingArea = _IsGrossBuildingArea;
            IsBuildingType = _IsBuildingType;
            IsProjectBudget = _IsProjectBudget;
        }

        public string TitleName
        {
            get { return mTitleName; }
            // Each setter raises PropertyChanged even when the new value equals the old one; the
            // name string must match the property name for bindings to update.
            set
            {
                mTitleName = value;
                OnPropertyChanged("TitleName");
               

            }
        }
        public string Author
        {
            get { return mAuthor; }
            set
            {
                mAuthor = value;
                OnPropertyChanged("Author");

            }
        }
        public string Company
        {
            get { return mCompany; }
            set
            {
                mCompany = value;
                OnPropertyChanged("Company");

            }
        }
        public string Location
        {
            get { return mLocation; }
            set
            {
                mLocation = value;
                OnPropertyChanged("Location");

            }
        }
        public string Date
        {
            get { return mDate; }
            set
            {
                mDate = value;
                OnPropertyChanged("Date");

            }
        }
        public string ProjectName
        {
            get { return mProjectName; }
            set
            {
                mProjectName = value;
                OnPropertyChanged("ProjectName");

            }
        }

        public string ClientName
        {
            get { return mClientName; }
            set
            {
                mClientName = value;
                OnPropertyChanged("ClientName");

            }
        }
        public string GrossBuildingAreaValue
        {
            get { return mGrossBuildingAreaValue; }
            set
            {
                mGrossBuildingAreaValue = value;
                OnPropertyChanged("GrossBuildingAreaValue");
            }
        }
        public string GrossBuildingAreaUnit
        {
            get { return mGrossBuildingAreaUnit; }
            set
            {
                mGrossBuildingAreaUnit = value;
                OnPropertyChanged("GrossBuildingAreaUnit");
            }
        }
        public string BuildingTypeText
        {
            get { return mBuildingTypeText; }
            set
            {
                mBuildingTypeText = value;
                OnPropertyChanged("BuildingTypeText");
            }
        }
        public string ProjectBudget
        {
            get { return mProjectBudget; }
            set
            {
                mProjectBudget = value;
                OnPropertyChanged("ProjectBudget");
            }
        }
        public string ProjectbudgetUsed
        {
            get { return mProjectbudgetUsed; }
            set
            {
                mProjectbudgetUsed = value;
                OnPropertyChanged("ProjectbudgetUsed");
            }
        }
        


        /// <summary>
        /// Typed as ImageSource so a view can bind an Image to it directly; the constructor assigns
        /// a BitmapImage here.
        /// </summary>
        public System.Windows.Media.ImageSource CoverImage
        {
            get { return mCoverImage; }
            set
            {
                mCoverImage = value;
                OnPropertyChanged("CoverImage");
            }
        }


        /// <summary>
        /// The eight Is flags come only from constructor arguments and are never read from the
        /// document.
        /// </summary>
        public bool IsTitle
        {
            get { return mIsTitle; }
            set
            {
                mIsTitle = value;
                OnPropertyChanged("IsTitle");
            }
        }


        public bool IsProjectName
        {
            get { return mIsProjectName; }
            set
            {
                mIsProjectName = value;
                OnPropertyChanged("IsProjectName");
            }
        }
        public bool IsDate
        {
            get { return mIsDate; }
            set
            {
                mIsDate = value;
                OnPropertyChanged("IsDate");
            }
        }
        public bool IsAuthor
        {
            get { return mIsAuthor; }
            set
            {
                mIsAuthor = value;
                OnPropertyChanged("IsAuthor");
            }
        }

        public bool IsLocation
        {
            get { return mIsLocation; }
            set
            {
                mIsLocation = value;
                OnPropertyChanged("IsLocation");
            }
        }
        public bool IsGrossbuildingArea
        {
            get { return mIsGrossbuildingArea; }
            set
            {
                mIsGrossbuildingArea = value;
                OnPropertyChanged("IsGrossbuildingArea");
            }
        }
        public bool IsBuildingType
        {
            get { return mIsBuildingType; }
            set
            {
                mIsBuildingType = value;
                OnPropertyChanged("IsBuildingType");
            }
        }
        public bool IsProjectBudget
        {
            get { return mIsProjectBudget; }
            set
            {
                mIsProjectBudget = value;
                OnPropertyChanged("IsProjectBudget");
            }
        }
       



        #region INPC

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// propertyName defaults to null, which WPF treats as a change to all properties.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // Copying the event to a local makes the null check and the call use the same
            // delegate, even if a subscriber is removed in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
       
    }


}
