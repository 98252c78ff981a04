/*
 * Opens the product tag editor for the element SweetsApp reports as selected, pre-filled with a
 * search keyword. It is called directly with a UIApplication instead of being run as a Revit
 * command. The UIApplication is kept in a static field so the closing handler can send post data
 * for the same document. Nothing opens if SweetsApp.GetSelecetedElement returns false.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Dialogs;
using RalmeNo.Utilities;

namespace RalmeNo
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class SweetsSearchKeywordCmd
    {
        static UIApplication _uiApp;

        public static void DisplaySweetTaggingItemSelectDialog(UIApplication uiApp, string searchKeyword)
        {
            // Stored before the check because both the dialog's view model and the closing handler
            // read it.
            _uiApp = uiApp;
            if (SweetsApp.GetSelecetedElement(_uiApp.ActiveUIDocument))
                SweetTaggingItemSelectDialog(searchKeyword);
        }

        static void SweetTaggingItemSelectDialog(string searchKeyword)
        {
            Process thisProcess = Process.GetCurrentProcess();
            var revitUserControl = new ProductTAGEditorUC();
            Window prodTagEditorDlg = new Window
            {
                Name = "SweetsProdTAGEditorDlg",
                Content = revitUserControl,
                Title = "Sweets App Assembly Editor",
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.NoResize,                 // default is CanResize
                WindowStyle = WindowStyle.SingleBorderWindow,   // default is SingleBorderWindow
                WindowStartupLocation = WindowStartupLocation.CenterScreen,  // default is WindowsDefaultLocation
                Width = 900,
                MinWidth = 780,
                SizeToContent = SizeToContent.Height
            };
            // The view model reads SweetsApp.SelectedElement at this point, after the selection
            // check has passed.
            var vm = new ProductTAGEditorVM(_uiApp, SweetsApp.SelectedElement, prodTagEditorDlg, searchKeyword);
            prodTagEditorDlg.DataContext = vm;
            // Let WPF know who owns the window, this is what makes the window modal but still interact-able 
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(prodTagEditorDlg);
            windowInteropHelper.Owner = thisProcess.MainWindowHandle;
            // Subscribed before ShowDialog so that the handler runs when the window closes.
            prodTagEditorDlg.Closing += ProdTAGEditorDlg_Closing;
            prodTagEditorDlg.ShowDialog();
        }

        private static void ProdTAGEditorDlg_Closing(object sender, CancelEventArgs e)
        {

            var window = sender as Window;
            if (window != null)
            {
                var vm = window.DataContext as ProductTAGEditorVM;

                // Post data is sent only when the view model is a ProductTAGEditorVM with no
                // browser view open and an element is selected.
                if (vm != null && !vm.HasBrowserViewOpen)
                {
                    if (SweetsApp.SelectedElement != null)
                    {
                       AlviRo.GetKnownCategory(SweetsApp.SelectedElement.Category.Name);
                        AlviRo.SendPostData(_uiApp.ActiveUIDocument);
                    }
                }
            }
        }

    }
}
