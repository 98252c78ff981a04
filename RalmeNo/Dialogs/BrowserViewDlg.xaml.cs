/*
 * Hosts a WPF WebBrowser that shows a catalog page inside a Revit dialog. Each constructor
 * rewrites the address to the session's prefix and silences browser script errors. It then sets a
 * TaggingWebBridge for the document as the browser's ObjectForScripting so page script can call
 * into it, and navigates, in two overloads optionally as a form POST. The close button reports a
 * false dialog result to the hosting window, and the back button steps through the browser
 * history.
 */
using System;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using RalmeNo.BrowserHelper;
using Autodesk.Revit.DB;
using RalmeNo.Export;
using RalmeNo.Utilities;

namespace RalmeNo.Dialogs
{
    /// <summary>
    /// Interaction logic for BrowserViewDlg.xaml
    /// </summary>
    public partial class BrowserViewDlg : System.Windows.Controls.UserControl
    {
        private TaggingWebBridge webBridge;

        public BrowserViewDlg(UIDocument doc, Uri uri)
        {
            InitializeComponent();

            uri = FixUriForDefaultUrl(uri);

            HideScriptErrors(sweetsBrowser, true);

            sweetsBrowser.Navigate(uri);

            // The bridge is assigned before the last Navigate, so the page loaded by that call can
            // reach it through window.external.
            webBridge = new TaggingWebBridge(doc, this);
            sweetsBrowser.ObjectForScripting = webBridge;
            sweetsBrowser.Navigate(uri);

        }

        public BrowserViewDlg(UIDocument doc, Uri uri, Autodesk.Revit.DB.Element selElement)
        {
            InitializeComponent();

            uri = FixUriForDefaultUrl(uri);

            HideScriptErrors(sweetsBrowser, true);

            sweetsBrowser.Navigate(uri);

            webBridge = new TaggingWebBridge(doc, selElement, this);
            sweetsBrowser.ObjectForScripting = webBridge;
            sweetsBrowser.Navigate(uri);
           
        }

        public BrowserViewDlg(UIDocument doc, Uri uri, string stringPost)
        {
            InitializeComponent();

            uri = FixUriForDefaultUrl(uri);

            HideScriptErrors(sweetsBrowser, true);

            sweetsBrowser.Navigate(uri);

            webBridge = new TaggingWebBridge(doc, this);
            sweetsBrowser.ObjectForScripting = webBridge;

            // With post data, the page is requested as a form POST whose body is data= followed by
            // stringPost, encoded as UTF-8; for example, abc sends the bytes of data=abc. Without
            // it, a plain GET is issued.
            if (!string.IsNullOrEmpty(stringPost))
            {
                string headers = "Content-Type: application/x-www-form-urlencoded" + Environment.NewLine;
                var postdata = "data=" + stringPost;

                sweetsBrowser.Navigate(uri, null, System.Text.Encoding.UTF8.GetBytes(postdata), headers);
            }
            else
            {
                sweetsBrowser.Navigate(uri);
            }
        }


        public BrowserViewDlg(UIDocument doc, Autodesk.Revit.DB.Element familyInstant, ViewModelBase viewModelObject, Uri uri, string stringPost)
        {
            InitializeComponent();

            uri = FixUriForDefaultUrl(uri);

            HideScriptErrors(sweetsBrowser, true);

            // The element-specific bridge is built only when an element is given; with a null
            // element the view model is not passed on and the document-only bridge is used.
            if (familyInstant != null)
            {
                webBridge = new TaggingWebBridge(doc, familyInstant, viewModelObject, this);
            }
            else
            {
                webBridge = new TaggingWebBridge(doc, this);
            }

            sweetsBrowser.ObjectForScripting = webBridge;

            if (!string.IsNullOrEmpty(stringPost))
            {
                string headers = "Content-Type: application/x-www-form-urlencoded" + Environment.NewLine;
                var postdata = "data=" + stringPost;

                sweetsBrowser.Navigate(uri, null, System.Text.Encoding.UTF8.GetBytes(postdata), headers);
            }
            else
            {
                sweetsBrowser.Navigate(uri);
            }
        }

        private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            // GetWindow returns null when the control is not hosted in a window, and then the
            // click does nothing; otherwise a ShowDialog caller receives false.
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

        #region BROWSER SCRIPT ERROR HANDLING

        /// <summary>
        /// Hides or unhides any script errors against WebBRowser controls
        /// </summary>
        /// <param name="wb"></param>
        /// <param name="hide"></param>
        public void HideScriptErrors(WebBrowser wb, bool hide)
        {
            // Reaches the underlying ActiveX browser through a non-public WPF field by reflection;
            // if the field is not found, error display is left as it is.
            var fieldInfo = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fieldInfo == null)
                return;

            var objComWebBrowser = fieldInfo.GetValue(wb);
            // A null value means the ActiveX browser has not been created yet, so the Loaded
            // handler repeats the call with the same hide flag.
            if (objComWebBrowser == null)
            {
                wb.Loaded += (o, s) => HideScriptErrors(wb, hide); //In case we are to early
                return;
            }

            // Sets the COM browser's Silent property through late binding; true suppresses script
            // error dialogs.
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
        }

        #endregion

        #region P R I V A T E   M E T H O D S

        private Uri FixUriForDefaultUrl(Uri uri)
        {
            // map the legacy catalog hosts to the session's URI prefix
            var uriString = uri.OriginalString;
            var fixedUrl = uriString.Replace("http://tagging.example", "http://catalog.example");
            fixedUrl = fixedUrl.Replace("http://catalog.example", MelnoRo.SessionManagement.SessionProvider.UriPrefix);
            
            return new Uri(fixedUrl);
        }

        #endregion
    }
}
