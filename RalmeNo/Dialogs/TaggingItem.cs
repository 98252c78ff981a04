/*
 * Holds the bindable state of one taggable item for a WPF view, and each notifying setter stores
 * its field and raises change notification through the base OnPropertyChanged. Setting URL drives
 * the derived state: it picks a red or green border brush and sets HasURL. HasURL in turn
 * refreshes AddButtonText, so the button label and the border both follow the URL value.
 */
using MelnoRo;
using System.Windows.Media;
using System.ComponentModel;

namespace RalmeNo.Dialogs
{
    public class TaggingItem : RalmeNo.Utilities.ViewModelBase
    {
        #region P R I V A T E   F I E L D S

        private bool _hasUrl;
        private string _category;
        private string _name;
        private string _url;
        private Brush _borderBrushColor;
        private string _manufacturer;
        private string _model;
        private object _quantity;
        private bool _isEditable;
        private bool _delProps;
        #endregion

        #region P U B L I C   P R O P S

        /// <summary>
        /// AddButtonText is computed from this flag, so both names are raised here to make their
        /// bindings refresh together.
        /// </summary>
        public bool HasURL
        {
            get
            {
                return _hasUrl;
            }
            set
            {
                _hasUrl = value;
                OnPropertyChanged("HasURL");
                OnPropertyChanged("AddButtonText");
            }
        }
        public string Category
        {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
                OnPropertyChanged("Category");
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// After null or empty is set, reading URL back yields the NoUrlErrorStirng message rather
        /// than an empty value, so HasURL, not the string, tells whether a product is set.
        /// </summary>
        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
                // Null or empty input becomes the message text, a red border and HasURL false; any
                // other value gives a green border and HasURL true. The URL notification is raised
                // last, after the brush and flag have changed.
                if (string.IsNullOrEmpty(value))
                {
                    _url = NoUrlErrorStirng;
                    var brush = new SolidColorBrush()
                    {
                        Color = Color.FromRgb(0xD9, 0x50, 0x46),
                    };
                    BorderBrushColor = brush;
                    HasURL = false;
                }
                else
                {
                    var brush = new SolidColorBrush()
                    {
                        Color = Color.FromRgb(0x5D, 0xBC, 0x58),
                    };
                    BorderBrushColor = brush;
                    HasURL = true;
                }
                OnPropertyChanged("URL");
            }
        }
        public string Manufacturer
        {
            get
            {
                return _manufacturer;
            }
            set
            {
                _manufacturer = value;
                OnPropertyChanged("Manufacturer");
            }
        }
        public string Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                OnPropertyChanged("Model");
            }
        }

        /// <summary>
        /// Typed as object, so any value can be bound; no conversion or check is done here.
        /// </summary>
        public object Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
                OnPropertyChanged("Quantity");
            }
        }
        public bool IsEditable
        {
            get
            {
                return _isEditable;
            }
            set
            {
                _isEditable = value;
                OnPropertyChanged("IsEditable");
            }
        }
        public Brush BorderBrushColor
        {
            get
            {
                return _borderBrushColor;
            }
            set
            {
                _borderBrushColor = value;
                OnPropertyChanged("BorderBrushColor");
            }
        }

        /// <summary>
        /// For example, HasURL false gives TAGit and true gives Modify TAG; this property has no
        /// field and is refreshed only through the HasURL setter.
        /// </summary>
        public string AddButtonText
        {
            get
            {
                if (!HasURL)
                    return "TAGit";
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

        /// <summary>
        /// These two flags are plain auto-properties and raise no change notification, so bindings
        /// do not see later changes to them.
        /// </summary>
        public bool IsMaterial { get; set; }
        public bool IsPaintMaterial { get; set; }
        public bool DeleteProps
        {
            get
            {
                return _delProps;
            }
            set
            {
                _delProps = value;
                OnPropertyChanged("DeleteProps");
            }
        }

        #endregion

        #region P U B L I C   M E T H O D S
        /// <summary>
        /// Leaves every field at its default: until URL is assigned, HasURL is false and
        /// BorderBrushColor is null because the URL setter has not run.
        /// </summary>
        public TaggingItem()
        {

        }
        #endregion

    }
}
