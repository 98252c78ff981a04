/*
 * Revit command that stores its command data in a static field and then passes the active UI
 * document to AlviRo.SendPostData. The static properties all read through that field. Before
 * Execute has run once, the field is null and reading any of them throws a NullReferenceException.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Windows.Interop;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.DB.ExtensibleStorage;

using System.Resources;

using RalmeNo.Dialogs;
using RalmeNo.Utilities;

using System.Windows.Forms;

namespace RalmeNo.Commands
{
    /// <summary>
    /// Revit command that sends data for the active document through AlviRo.SendPostData; any
    /// exception is reported to Revit as Failed rather than propagated.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SendPostData:IExternalCommand
    {
         #region Global Cached Variables
        static ExternalCommandData _cachedCmdData;
        public static UIApplication CachedUiApp
        {
            get { return _cachedCmdData.Application; }
        }
        public static Autodesk.Revit.ApplicationServices.Application CachedApp
        {
            get { return CachedUiApp.Application; }
        }
        /// <summary>
        /// Goes through ActiveUIDocument, so it returns the document that is active when the
        /// property is read, not the one that was active when Execute ran.
        /// </summary>
        public static Document CachedDoc
        {
            get { return CachedUiApp.ActiveUIDocument.Document; }
        }
        #endregion

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // This has to come before the try block, because CachedUiApp reads this field.
            _cachedCmdData = commandData;
           
            try
            {
                if (CachedUiApp != null)
                {
                        AlviRo.SendPostData(CachedUiApp.ActiveUIDocument);
                }

            }
            catch (Exception ex)
            {
                // The message comes from an exception thrown by SendPostData or by the property
                // chain, and Revit receives it through the message parameter.
                message = ex.Message;
                return Autodesk.Revit.UI.Result.Failed;
            }
            return Result.Succeeded;
        }

    }

}
