/*
 * Revit external command that opens the help address from AlviRo.SweetsHelpUrl with Process.Start.
 * It caches the command data like the other commands, but it sets no plugin source and needs no
 * open document.
 */
using System;
using System.Diagnostics;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Utilities;

namespace RalmeNo
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    internal class SweetsHelpCmd : IExternalCommand
    {
        #region Fields

        /// <summary>
        /// keep commanddata alive for programmatically import still abailable 
        /// </summary>
        static ExternalCommandData _cachedCmdData;      

        #endregion

        #region Properties

        public static UIApplication CachedUiApp
        {
            get
            {
                // Null until this command has run once.
                return _cachedCmdData.Application;
            }
        }

        public static Autodesk.Revit.ApplicationServices.Application CachedApp
        {
            get
            {
                return CachedUiApp.Application;
            }
        }

        public static Document CachedDoc
        {
            get
            {
                return CachedUiApp.ActiveUIDocument.Document;
            }
        }

        #endregion

        #region Methods

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Stored even though Execute itself never reads it again.
            _cachedCmdData = commandData;
            try
            {
                // Any failure to start the process returns Cancelled instead of Failed, so Revit
                // gets no error message.
                Process.Start(AlviRo.SweetsHelpUrl);
            }
            catch (Exception)
            {
                return Result.Cancelled;
            }
            return Result.Succeeded;
        }


        #endregion
    }
}
