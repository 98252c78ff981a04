/*
 * Holds one row of the material list: its level label, name, product URL, manufacturer and model,
 * plus the border brush and button text that follow from whether a URL is set. Every setter raises
 * its own change notification, and setting MaterialURL also updates HasURL, BorderBrushColor and,
 * through HasURL, AddButtonText.
 */
using RalmeNo.Utilities;
using System.Windows.Media;

namespace RalmeNo.MaterialDlg
{
    public class RevitMaterial : ViewModelBase
    {
        private bool mHasUrl;
        private string mMaterialLevel;
        private string mMaterialName;
        private string mMaterialUrl;
        private string mMaterialManufacturer;
        private string mMaterialModel;
        private Brush mBorderBrushColor;

        public bool HasURL
        {
            get
            {
                return mHasUrl;
            }
            set
            {
                mHasUrl = value;
                OnPropertyChanged("HasURL");
                // AddButtonText has no setter and reads HasURL, so its change is raised here.
                OnPropertyChanged("AddButtonText");
            }
        }

        public string MaterialLevel
        {
            get
            {
                return mMaterialLevel;
            }
            set
            {
                mMaterialLevel = value;
                OnPropertyChanged("MaterialLevel");
            }
        }
        public string MaterialName
        {
            get
            {
                return mMaterialName;
            }
            set
            {
                mMaterialName = value;
                OnPropertyChanged("MaterialName");
            }
        }
        public string MaterialURL
        {
            get
            {
                return mMaterialUrl;
            }
            set
            {
                mMaterialUrl = value;
                // A null or empty value is stored as the NoUrlErrorStirng text, so the getter
                // never returns null or empty, and HasURL tells whether a URL exists. Empty input
                // gives a red border of (217, 80, 70); any other text gives green (93, 188, 88).
                if (string.IsNullOrEmpty(value))
                {
                    mMaterialUrl = NoUrlErrorStirng;
                    var s = new SolidColorBrush
                    {
                        Color = System.Windows.Media.Color.FromRgb(217, 80, 70)
                    };
                    BorderBrushColor = s;
                    HasURL = false;
                }
                else
                {
                    var s = new SolidColorBrush
                    {
                        Color = System.Windows.Media.Color.FromRgb(93, 188, 88)
                    };
                    BorderBrushColor = s;
                    HasURL = true;
                }
                OnPropertyChanged("MaterialURL");
            }
        }

        public string MaterialManufacturer
        {
            get
            {
                return mMaterialManufacturer;
            }
            set
            {
                mMaterialManufacturer = value;
                OnPropertyChanged("MaterialManufacturer");
            }
        }
        public string MaterialModel
        {
            get
            {
                return mMaterialModel;
            }
            set
            {
                mMaterialModel = value;
                OnPropertyChanged("MaterialModel");
            }
        }
        public Brush BorderBrushColor
        {
            get
            {
                return mBorderBrushColor;
            }
            set
            {
                mBorderBrushColor = value;
                OnPropertyChanged("BorderBrushColor");
            }
        }
        public string AddButtonText
        {
            get
            {
                // Reads "TAGit" until a URL is set, then "Modify TAG".
                if (!this.HasURL) return "TAGit";
                return "Modify TAG";
            }
        }

        public string NoUrlErrorStirng
        {
            get
            {
                return "Sweets product is not set, click on 'TAGit' button to set";
            }

        }
    }
}
