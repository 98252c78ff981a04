using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.BrowserHelper;

namespace RalmeNo
{
    /// <summary>
    /// The catalog page for an element or a material; the page calls back into a SweetsWebBridge,
    /// which writes the chosen product into the model.
    /// </summary>
    public partial class BrowserView : UserControl
    {
        private readonly SweetsWebBridge _webBridge;

        public BrowserView(UIDocument doc, Element element, Uri uri, string stringPost)
        {
            InitializeComponent();

            _webBridge = element != null ? new SweetsWebBridge(doc, element, this) : new SweetsWebBridge(doc, this);
            sweetsBrowser.ObjectForScripting = _webBridge;

            // With post data the page is requested as a form post whose single field is "data".
            if (!string.IsNullOrEmpty(stringPost))
            {
                string headers = "Content-Type: application/x-www-form-urlencoded" + Environment.NewLine;
                sweetsBrowser.Navigate(uri, null, System.Text.Encoding.UTF8.GetBytes("data=" + stringPost), headers);
            }
            else
            {
                sweetsBrowser.Navigate(uri);
            }
        }

        /// <summary>
        /// The material the bridge tags, when the view is opened from the material dialog.
        /// </summary>
        public string SelectedMaterial
        {
            get { return _webBridge.SelectedMaterial; }
            set { _webBridge.SelectedMaterial = value; }
        }

        public MaterialDlg.MaterialVm ViewModelObject
        {
            get { return _webBridge.ViewModelObject; }
            set { _webBridge.ViewModelObject = value; }
        }

        private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.DialogResult = false;
                window.Close();
            }
        }

        private void OnBackButtonClicked(object sender, RoutedEventArgs e)
        {
            if (sweetsBrowser.CanGoBack)
                sweetsBrowser.GoBack();
        }
    }
}
