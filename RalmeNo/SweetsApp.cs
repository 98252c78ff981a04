/*
 * Builds two Revit ribbon tabs when the application starts, one for production and one for dev,
 * and keeps their buttons in step with the sign-in state. OnStartup caches the
 * UIControlledApplication, creates both tabs, preloads helper libraries and stores the public IP
 * and file version in static fields. A one-time ribbon hook attaches Activated handlers to the two
 * tabs. Each activation sets the environment, checks the session and subscribes to session
 * changes, and all of these paths end in SetRibbonButtonsEnabled. GetSelecetedElement is a static
 * helper that picks a supported element into SelectedElement, and the dev tab's search box passes
 * its text to a keyword command.
 */
using System;
using System.Reflection;
using System.Net;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using RalmeNo.Utilities;
using MelnoRo.DataAccess;
using MelnoRo.SessionManagement;
using MelnoRo.DataAccess.EnvironmentMgt;

namespace RalmeNo
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class SweetsApp : IExternalApplication
    {
        /// <summary>
        /// Set first thing in OnStartup and read by every ribbon-building and button-toggling
        /// method, including the static SetRibbonButtonsEnabled, so none of them can work before
        /// startup has run.
        /// </summary>
        internal static UIControlledApplication _cachedUiCtrApp = null;
        /// <summary>
        /// Used both as the tab name passed to CreateRibbonTab and as the Id matched in
        /// ComponentManager_ItemInitialized; SetRibbonButtonsEnabled repeats the same text as a
        /// literal, so a rename must change both places.
        /// </summary>
        readonly string sweetsRibbonName = "Sweets";
        /// <summary>
        /// Plays the same double role for the dev tab, and SetRibbonButtonsEnabled repeats this
        /// text as a literal too.
        /// </summary>
        readonly string sweetsDevRibbonName = "Sweets (Dev)";
        /// <summary>
        /// Static field initializers run in textual order, so these command objects already exist
        /// when the ExternalSites list below is built from them.
        /// </summary>
        private static Commands.OpenExternalSite CatalogObj = new Commands.Catalog();
        private static Commands.OpenExternalSite CadObj = new Commands.CAD();
        private static Commands.OpenExternalSite BimObj = new Commands.BIM();
        private static Commands.OpenExternalSite SpecsObj = new Commands.Specs();
        private static Commands.OpenExternalSite CEUObj = new Commands.CEU();
        private static Commands.OpenExternalSite GreenObj = new Commands.Green();
        private static Commands.OpenExternalSite GalleriesObj = new Commands.Galleries();
        private static Commands.OpenExternalSite BelsadexAddinObj = new Commands.BelsadexAddinSearch();
        private static Commands.OpenExternalSite GoogleSearchObj = new Commands.GoogleSearch();
        private static Commands.OpenExternalSite OpenUrlObj = new Commands.OpenUrl();
        /// <summary>
        /// Must stay below the ten fields it lists; moved above them, its initializer would read
        /// those fields before they are assigned and the list would hold nulls.
        /// </summary>
        internal static List<RalmeNo.Commands.OpenExternalSite> ExternalSites = new List<Commands.OpenExternalSite>() { CatalogObj, CadObj, BimObj, SpecsObj, CEUObj, GreenObj, GalleriesObj, BelsadexAddinObj, GoogleSearchObj, OpenUrlObj };
        /// <summary>
        /// Receives the first panel returned by CreateRibbonPanel during OnStartup; it stays null
        /// if startup throws before that point.
        /// </summary>
        internal static RibbonPanel SweetRibbonPanel = null;
        /// <summary>
        /// Receives the command panel returned by CreateRibbonDevPanel, not the search panel that
        /// is created first on that tab.
        /// </summary>
        internal static RibbonPanel SweetDevRibbonPanel = null;

        /// <summary>
        /// Set to PluginSrcSweetsName by TextBoxEnterPressed before the keyword search runs, so the
        /// value is in place by the time the command reads it.
        /// </summary>
        static internal string PluginSource { get; set; }
        internal static string PluginSrcSweetsName = "Search Box";
        /// <summary>
        /// Filled once in OnStartup by GetExternalIP; stays null until then and becomes an empty
        /// string when the lookup fails.
        /// </summary>
        internal static string ExternalIP = null;
        /// <summary>
        /// Holds the file version after startup; both tab handlers copy it into AddinInfo.Version
        /// on every activation.
        /// </summary>
        internal static string PluginVersion = string.Empty;
        /// <summary>
        /// Written by GetSelecetedElement; read it only after that method returns true, because a
        /// cancelled pick leaves an earlier element in place.
        /// </summary>
        internal static Element SelectedElement = null;
        /// <summary>
        /// Used as the tip button's text when signed in, and also as its starting text when the tab
        /// is built, before any session check has run.
        /// </summary>
        static string signedInMsg = "TIP: To get started, select an item in your project\n (door, window etc).  Then select \"Product Data\" to \n asscociate product data to your selected item.";
        static string signedOutMsg = "\n    Sign in or register to start    ";
        /// <summary>
        /// Order matters here: the cached application must be set before the ribbon builders use
        /// it, and the ribbon hook is attached last. Any exception, such as a missing library file,
        /// makes the method return Failed.
        /// </summary>
        public Result OnStartup(UIControlledApplication uiApp)
        {
            _cachedUiCtrApp = uiApp;
            try
            {
                SweetRibbonPanel = CreateRibbonPanel();
                SweetDevRibbonPanel = CreateRibbonDevPanel();
                string buildVersion = _cachedUiCtrApp.ControlledApplication.VersionBuild;
                string version = _cachedUiCtrApp.ControlledApplication.VersionNumber;

                // Library paths are built from the folder that holds this add-in's own file, not
                // from the host's folder.
                var assemblyLoc = Assembly.GetExecutingAssembly().Location;
                var fileinfo = new System.IO.FileInfo(assemblyLoc);

                var itextDllLoc = System.IO.Path.Combine(fileinfo.DirectoryName, "itextsharp.dll");
                var pdfSharpDllLoc = System.IO.Path.Combine(fileinfo.DirectoryName, "PdfSharp-WPF.dll");
                var pdfSharpXpsDllLoc = System.IO.Path.Combine(fileinfo.DirectoryName, "PdfSharp.Xps.dll");
                var serializerDllLoc = System.IO.Path.Combine(fileinfo.DirectoryName, "XSerializer.dll");
                // Each library is preloaded by path, so later uses can resolve to these copies. A
                // missing or unloadable file throws, and OnStartup then returns Failed after both
                // tabs already exist.
                Assembly.UnsafeLoadFrom(itextDllLoc);
                Assembly.UnsafeLoadFrom(pdfSharpDllLoc);
                Assembly.UnsafeLoadFrom(pdfSharpXpsDllLoc);
                Assembly.UnsafeLoadFrom(serializerDllLoc);
                // Makes a network request during startup; GetExternalIP catches its own
                // exceptions, so a failed lookup yields an empty string instead of failing
                // startup.
                ExternalIP = GetExternalIP();
                PluginVersion = GetAssemblyVersion();
                // The tabs exist now, but their ribbon objects may not be ready yet; listening to
                // ItemInitialized defers attaching the Activated handlers until the ribbon is
                // populated.
                Autodesk.Windows.ComponentManager.ItemInitialized += new EventHandler<Autodesk.Windows.RibbonItemEventArgs>(ComponentManager_ItemInitialized);
                return Result.Succeeded;
            }
            catch (Exception)
            {
                return Result.Failed;
            }
        }

        /// <summary>
        /// Nothing is released on shutdown, and the try block cannot throw, so this returns
        /// Succeeded.
        /// </summary>
        public Result OnShutdown(UIControlledApplication uiApp)
        {
            try
            {
                return Result.Succeeded;
            }
            catch (Exception)
            {
                return Result.Failed;
            }
        }
        /// <summary>
        /// Fires as ribbon items initialize. It does nothing until ComponentManager.Ribbon exists,
        /// then hooks both tabs and unsubscribes itself, so the hook-up happens only once.
        /// </summary>
        void ComponentManager_ItemInitialized(object sender, Autodesk.Windows.RibbonItemEventArgs e)
        {
            if (Autodesk.Windows.ComponentManager.Ribbon != null)
            {
                foreach (var tab in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
                {
                    // Tabs are matched by Id against the names passed to CreateRibbonTab; a tab
                    // that is not yet in Tabs on this single pass gets no Activated handler.
                    if (tab.Id == sweetsRibbonName)
                    {
                        tab.Activated += SweetsTab_Activated;
                    }
                    else if (tab.Id == sweetsDevRibbonName)
                    {
                        tab.Activated += SweetsDevTab_Activated;
                    }
                }
                // Removing with a new delegate instance still works, because delegates compare
                // equal when their target and method are the same.
                Autodesk.Windows.ComponentManager.ItemInitialized -= new EventHandler<Autodesk.Windows.RibbonItemEventArgs>(ComponentManager_ItemInitialized);
            }
            
        }
        /// <summary>
        /// Each activation of the production tab sets the production environment and resets the
        /// session provider's environment before validating, so switching back here drops any
        /// environment chosen on the dev tab.
        /// </summary>
        void SweetsTab_Activated(object sender, EventArgs e)
        {
            MelnoRo.AddinInfo.AddinType = MelnoRo.AddinTypes.Revit;
            MelnoRo.AddinInfo.Version = PluginVersion;
            SweetsEnvironment.SetEnvironment(EnvironmentTypes.Production);
            SessionProvider.ResetEnvironment();
            // The result of EnsureValidSession drives the first toggle; later changes arrive
            // through the SessionValidationChanged event.
            SetRibbonButtonsEnabled(SessionProvider.EnsureValidSession());

            // Removing before adding keeps a single subscription even though Activated fires on
            // every switch to this tab; without the removal, each visit would add a handler and
            // every session change would toggle the buttons several times. Both tab handlers use
            // the same method, so this also prevents a double subscription after visiting both
            // tabs.
            SessionProvider.SessionValidationChanged -= SessionProvider_SessionValidationChanged;
            SessionProvider.SessionValidationChanged += SessionProvider_SessionValidationChanged;
            
        }
        /// <summary>
        /// Unlike the production handler, this one uses the environment persisted by
        /// EnvironmentManager and does not call ResetEnvironment.
        /// </summary>
        void SweetsDevTab_Activated(object sender, EventArgs e)
        {
            MelnoRo.AddinInfo.AddinType = MelnoRo.AddinTypes.Revit;
            MelnoRo.AddinInfo.Version = PluginVersion;
            EnvironmentManager em = new EnvironmentManager();
            SweetsEnvironment.SetEnvironment(em.GetPersistedEnvironment());
            SetRibbonButtonsEnabled(SessionProvider.EnsureValidSession());

            SessionProvider.SessionValidationChanged -= SessionProvider_SessionValidationChanged;
            SessionProvider.SessionValidationChanged += SessionProvider_SessionValidationChanged;

        }
        /// <summary>
        /// Forwards the new validity flag, so signing in or out elsewhere updates both tabs at
        /// once.
        /// </summary>
        private void SessionProvider_SessionValidationChanged(object sender, MelnoRo.SessionManagement.SessionValidationEventArgs e)
        {
            SetRibbonButtonsEnabled(e.IsValid);
        }
        /// <summary>
        /// Updates both tabs by their literal names. Each lookup sits in its own try block and
        /// every exception is swallowed, so a failure on one tab still lets the other tab be
        /// updated.
        /// </summary>
        public static void SetRibbonButtonsEnabled(bool loggedIn)
        {
            try
            {
                List<RibbonPanel> panels = _cachedUiCtrApp.GetRibbonPanels("Sweets");
                SetLoginButtons(panels, loggedIn);
            }
            catch (Exception)
            {

            }
            try
            {
                List<RibbonPanel> panels = _cachedUiCtrApp.GetRibbonPanels("Sweets (Dev)");
                SetLoginButtons(panels, loggedIn);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Matches items by the internal name given in their PushButtonData or PulldownButtonData.
        /// With loggedIn true, LoginCmd and RegisterCmd are hidden, AccountPulldown and
        /// HelpPullDown are shown, the tip shows signedInMsg, and any other top-level item, such as
        /// BIMCmd, is enabled. With false, the first three flip, the tip shows signedOutMsg, and
        /// the other items are disabled.
        /// </summary>
        private static void SetLoginButtons(List<RibbonPanel> panels, bool loggedIn)
        {
            try
            {
                foreach (RibbonPanel panel in panels)
                {
                    // Only the panel's own items are visited; buttons inside the account and help
                    // pulldowns are not enabled or disabled here.
                    IList<RibbonItem> items = panel.GetItems();
                    foreach (var item in items)
                    {
                        if (item.Name == "LoginCmd")
                        {
                            item.Visible = !loggedIn;
                        }
                        else if (item.Name == "AccountPulldown")
                        {
                            item.Visible = loggedIn;
                        }
                        else if (item.Name == "RegisterCmd")
                        {
                            item.Visible = !loggedIn;
                        }
                        else if (item.Name == "HelpPullDown")
                        {
                            // Help stays visible in both states, so a signed-out user can still
                            // reach it.
                            item.Visible = true;
                        }
                        else if (item.Name == "SweetTagitTIP")
                        {
                            // The tip button is created disabled; this branch enables it in either
                            // state and only swaps its text. The as-cast skips the item when it is
                            // not a PushButton.
                            PushButton btn = item as PushButton;
                            if (btn != null)
                            {
                                btn.Enabled = true;
                                if (loggedIn)
                                {
                                    btn.ItemText = signedInMsg;
                                }
                                else
                                {
                                    btn.ItemText = signedOutMsg;
                                }
                            }
                        }
                        else
                        {
                            // Any item not named above, including the dev tab's search text box
                            // and the post-data pulldown, is usable only while signed in.
                            item.Enabled = loggedIn;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Builds the production tab with three panels (add properties, content search, account)
        /// and returns the first, which OnStartup stores in SweetRibbonPanel. Each button names its
        /// command class as a string that Revit resolves from this assembly only when the button is
        /// clicked, so a mistyped class name surfaces then and not at startup.
        /// </summary>
        private RibbonPanel CreateRibbonPanel()
        {
            _cachedUiCtrApp.CreateRibbonTab(sweetsRibbonName);
            // One contextual-help object is shared by every item on this tab, so help on any of
            // them opens the same page.
            ContextualHelp contextHelp = new ContextualHelp(ContextualHelpType.Url, AlviRo.SweetsHelpUrl);
            RibbonPanel pdPanel = _cachedUiCtrApp.CreateRibbonPanel(sweetsRibbonName, "Add Properties");
            // The internal name SweetTagitCmd gets no special case in SetLoginButtons, so this
            // button is enabled only while signed in.
            PushButtonData pbTagit = new PushButtonData("SweetTagitCmd", "ProductTAG", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsTagitCmd");
            PushButton pbTagit1 = pdPanel.AddItem(pbTagit) as PushButton;
            pbTagit1.ItemText = "Product Data";
            pbTagit1.ToolTip = "Select an item in your project. Then click Product Data to add data to your model.";
            pbTagit1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.sweetslogo24x24.jpg");
            pbTagit1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.sweetslogo24x24.jpg");
            pbTagit1.SetContextualHelp(contextHelp);

            // The three search buttons and the report button on this panel all fall into the
            // default branch of SetLoginButtons.
            RibbonPanel partlookUpPanel = _cachedUiCtrApp.CreateRibbonPanel(sweetsRibbonName, "Search for Content");
            PushButtonData pbBIM = new PushButtonData("BIMCmd", "BIM", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsBIMCmd");
            PushButton pbBIM1 = partlookUpPanel.AddItem(pbBIM) as PushButton;
            pbBIM1.ItemText = "BIM";
            pbBIM1.ToolTip = "Select an item in your project.  Then click BIM to search Sweets for products that contain BIM files.";
            pbBIM1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.BIM-32x32.jpg");
            pbBIM1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.BIM-16x16.jpg");
            pbBIM1.SetContextualHelp(contextHelp);

            PushButtonData pbCAD = new PushButtonData("CADCmd", "CAD", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsCADCmd");
            PushButton pbCAD1 = partlookUpPanel.AddItem(pbCAD) as PushButton;
            pbCAD1.ItemText = "CAD";
            pbCAD1.ToolTip = "Select an item in your project.  Then click CAD to search Sweets for products that contain CAD drawings.";
            pbCAD1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.CAD_32x32.jpg");
            pbCAD1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.CAD_16x16.jpg");
            pbCAD1.SetContextualHelp(contextHelp);

            PushButtonData pbSpecs = new PushButtonData("SpecsCmd", "SPECS", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsSPECSCmd");
            PushButton pbSpecs1 = partlookUpPanel.AddItem(pbSpecs) as PushButton;
            pbSpecs1.ItemText = "SPECS";
            pbSpecs1.ToolTip = "Select an item in your project.  Then click Specs to search Sweets for products that contain 3 Part-Specs.";
            pbSpecs1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.specs_32x32.jpg");
            pbSpecs1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.specs_16x16.jpg");
            pbSpecs1.SetContextualHelp(contextHelp);

            PushButtonData pbProjectReport = new PushButtonData("ProjectReportCmd", "Project Reports", Assembly.GetExecutingAssembly().Location, "RalmeNo.ProjectReportCmd");
            PushButton pbProjectReport1 = partlookUpPanel.AddItem(pbProjectReport) as PushButton;
            pbProjectReport1.ItemText = "Project\nReports";
            pbProjectReport1.ToolTip = "Sweets Project Reports Command";
            pbProjectReport1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.project_reports_24x24.jpg");
            pbProjectReport1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.project_reports_16x16.jpg");
            pbProjectReport1.SetContextualHelp(contextHelp);

            RibbonPanel accountPanel = _cachedUiCtrApp.CreateRibbonPanel(sweetsRibbonName, "Account");
            // LoginCmd and RegisterCmd show only while signed out and AccountPulldown only while
            // signed in, so this panel shows one set or the other.
            PushButtonData pbSignIn = new PushButtonData("LoginCmd", "Sign In", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsLoginCmd");
            PushButton pbSignIn1 = accountPanel.AddItem(pbSignIn) as PushButton;
            pbSignIn1.ItemText = "Sign In";
            pbSignIn1.ToolTip = "Please sign in or register to get started.";
            pbSignIn1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.profile_21x21.jpg");
            pbSignIn1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.profile_16x16.jpg");
            pbSignIn1.SetContextualHelp(contextHelp);

            //SweetsAccount pulldown
            PulldownButtonData pbAcctPulldown = new PulldownButtonData("AccountPulldown", "Account");
            PulldownButton sweetAccount = accountPanel.AddItem(pbAcctPulldown) as PulldownButton;
            sweetAccount.ItemText = "Account";
            sweetAccount.ToolTip = "View Sweets Account";
            sweetAccount.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.profile_21x21_Green.jpg");
            sweetAccount.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.profile_16x16.jpg");
            sweetAccount.SetContextualHelp(contextHelp);
            // account settings
            PushButtonData pbAcctSettings = new PushButtonData("AccountSettingsCmd", "Account Settings", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsAccountCmd");
            // Sub-buttons are added through the pulldown, so their visibility follows the pulldown
            // that SetLoginButtons shows or hides.
            PushButton swtAcctSettings = sweetAccount.AddPushButton(pbAcctSettings);
            swtAcctSettings.ItemText = "Account Settings";
            swtAcctSettings.ToolTip = "View Sweets Account";
            swtAcctSettings.SetContextualHelp(contextHelp);
            // sweets logout
            PushButtonData swtLogOutBtn = new PushButtonData("LogoutCmd", "Sign Out", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsLogoutCmd");
            PushButton swtLogOut = sweetAccount.AddPushButton(swtLogOutBtn);
            swtLogOut.ItemText = "Sign Out";
            swtLogOut.ToolTip = "Sign Out from Sweets Account";
            swtLogOut.SetContextualHelp(contextHelp);

            PushButtonData pbRegister = new PushButtonData("RegisterCmd", "Register", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsRegisterCmd");
            PushButton pbRegister1 = accountPanel.AddItem(pbRegister) as PushButton;
            pbRegister1.ItemText = "Register";
            pbRegister1.ToolTip = "Please sign in or register to get started.";
            pbRegister1.LargeImage = AlviRo.PngImageSource(@"RalmeNo.Resources.Registration_25x25.png");
            pbRegister1.Image = AlviRo.PngImageSource(@"RalmeNo.Resources.Registration_35x35.png");
            pbRegister1.SetContextualHelp(contextHelp);

            //Help pulldown
            PulldownButtonData pbHelpPulldown = new PulldownButtonData("HelpPullDown", "HelpPullDown");
            PulldownButton swtHelp = accountPanel.AddItem(pbHelpPulldown) as PulldownButton;
            swtHelp.ItemText = "Help";
            swtHelp.ToolTip = "Help";
            swtHelp.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.help_21x21.jpg");
            swtHelp.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.help_16x16.jpg");
            swtHelp.SetContextualHelp(contextHelp);

            //  Help
            PushButtonData pbHelpCmd = new PushButtonData("HelpCmd", "Help", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsHelpCmd");
            PushButton helpCmd = swtHelp.AddPushButton(pbHelpCmd);
            helpCmd.ItemText = "Help";

            helpCmd.ToolTip = "Help";
            helpCmd.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.help_21x21.jpg");
            helpCmd.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.help_16x16.jpg");
            helpCmd.SetContextualHelp(contextHelp);

            // About the Sweets App
            PushButtonData pbAbout = new PushButtonData("About", "About", Assembly.GetExecutingAssembly().Location, "RalmeNo.Commands.AboutSweets");
            PushButton btnAbout = swtHelp.AddPushButton(pbAbout);
            btnAbout.ItemText = "About Sweets App";
            btnAbout.ToolTip = "About Sweets Application";
            btnAbout.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.sweetslogo24x24.jpg");
            btnAbout.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.sweetslogo24x24.jpg");
            btnAbout.SetContextualHelp(contextHelp);

            // Named SweetTagitTIP so that SetLoginButtons can find it. It starts disabled with the
            // signed-in text, and the first session check enables it and sets its text to match
            // the actual state.
            PushButtonData pbTip = new PushButtonData("SweetTagitTIP", "ProductTIP", Assembly.GetExecutingAssembly().Location, "RalmeNo.Commands.DummyCmd");
            PushButton pbTip1 = accountPanel.AddItem(pbTip) as PushButton;
            pbTip1.ItemText = signedInMsg;
            pbTip1.Enabled = false;

            return pdPanel;
        }
        /// <summary>
        /// Builds the dev tab with five panels: search, commands, account (with an environment
        /// entry), debug, and additional features. It returns the command panel, which OnStartup
        /// stores in SweetDevRibbonPanel. Many internal names repeat those on the production tab,
        /// so the same toggling rules apply to both tabs.
        /// </summary>
        private RibbonPanel CreateRibbonDevPanel()
        {
            _cachedUiCtrApp.CreateRibbonTab(sweetsDevRibbonName);
            ContextualHelp contextHelp = new ContextualHelp(ContextualHelpType.Url, AlviRo.SweetsHelpUrl);
            RibbonPanel searchPanel = _cachedUiCtrApp.CreateRibbonPanel(sweetsDevRibbonName, "Search");
            // The internal name searchTextBox falls into the default branch of SetLoginButtons, so
            // the box is disabled while signed out.
            TextBoxData tb = new TextBoxData("searchTextBox");
            tb.Name = "Search Text Box";
            tb.ToolTip = "Enter search text here";
            TextBox tBox = searchPanel.AddItem(tb) as TextBox;
            tBox.PromptText = "Enter search text here";
            tBox.Image = AlviRo.PngImageSource(@"RalmeNo.Resources.Keyword_Search.png");
            tBox.ShowImageAsButton = true;
            // Pressing Enter in the box raises EnterPressed, which is handled by the static
            // TextBoxEnterPressed.
            tBox.EnterPressed += new EventHandler<Autodesk.Revit.UI.Events.TextBoxEnterPressedEventArgs>(TextBoxEnterPressed);
            tBox.SetContextualHelp(contextHelp);

            RibbonPanel sweetPanel = _cachedUiCtrApp.CreateRibbonPanel(sweetsDevRibbonName, "Sweets");
            PushButtonData pbTagit = new PushButtonData("SweetTagitCmd", "ProductTAG", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsTagitCmd");
            PushButton pbTagit1 = sweetPanel.AddItem(pbTagit) as PushButton;
            pbTagit1.ItemText = "ProductTAG";
            pbTagit1.ToolTip = "Sweets ProductTAG Command";
            pbTagit1.LargeImage = AlviRo.PngImageSource(@"RalmeNo.Resources.23x23_green_ProductTAG.png");
            pbTagit1.Image = AlviRo.PngImageSource(@"RalmeNo.Resources.23x23_green_ProductTAG.png");
            pbTagit1.SetContextualHelp(contextHelp);

            PushButtonData pbDelProps = new PushButtonData("DeleteProps", "DelProps", Assembly.GetExecutingAssembly().Location, "RalmeNo.Commands.DeleteProperties");
            PushButton pbDelProps1 = sweetPanel.AddItem(pbDelProps) as PushButton;
            pbDelProps1.ItemText = "Delete\nProperties";
            pbDelProps1.ToolTip = "Delete the Sweets custom properties";
            pbDelProps1.LargeImage = AlviRo.PngImageSource(@"RalmeNo.Resources.Erase_icon_24x24.png");
            pbDelProps1.Image = AlviRo.PngImageSource(@"RalmeNo.Resources.Erase_icon_24x24.png");
            pbDelProps1.SetContextualHelp(contextHelp);

            PushButtonData pbProjectReport = new PushButtonData("ProjectReportCmd", "Project Reports", Assembly.GetExecutingAssembly().Location, "RalmeNo.ProjectReportCmd");
            PushButton pbProjectReport1 = sweetPanel.AddItem(pbProjectReport) as PushButton;
            pbProjectReport1.ItemText = "Project\nReports";
            pbProjectReport1.ToolTip = "Sweets Project Reports Command";
            pbProjectReport1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.project_reports_24x24.jpg");
            pbProjectReport1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.project_reports_16x16.jpg");
            pbProjectReport1.SetContextualHelp(contextHelp);

            // Shares the internal name BIMCmd with the production tab's BIM button but runs a
            // different command class.
            PushButtonData pbBIM = new PushButtonData("BIMCmd", "BIM", Assembly.GetExecutingAssembly().Location, "RalmeNo.Commands.SwtsBIMCmd");
            PushButton pbBIM1 = sweetPanel.AddItem(pbBIM) as PushButton;
            pbBIM1.ItemText = "BIM";
            pbBIM1.ToolTip = "BIM";
            pbBIM1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.BIM-32x32.jpg");
            pbBIM1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.BIM-16x16.jpg");

            PushButtonData pbCAD = new PushButtonData("CADCmd", "CAD", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsCADCmd");
            PushButton pbCAD1 = sweetPanel.AddItem(pbCAD) as PushButton;
            pbCAD1.ItemText = "CAD";
            pbCAD1.ToolTip = "CAD";
            pbCAD1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.CAD_32x32.jpg");
            pbCAD1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.CAD_16x16.jpg");

            PushButtonData pbSpecs = new PushButtonData("SpecsCmd", "SPECS", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsSPECSCmd");
            PushButton pbSpecs1 = sweetPanel.AddItem(pbSpecs) as PushButton;
            pbSpecs1.ItemText = "SPECS";
            pbSpecs1.ToolTip = "SPECS";
            pbSpecs1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.specs_32x32.jpg");
            pbSpecs1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.specs_16x16.jpg");

            PushButtonData pbCEU = new PushButtonData("CEUCmd", "CEU", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsCEUCmd");
            PushButton pbCEU1 = sweetPanel.AddItem(pbCEU) as PushButton;
            pbCEU1.ItemText = "CEU";
            pbCEU1.ToolTip = "CEU";
            pbCEU1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.CEU_21x21.jpg");
            pbCEU1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.CEU_16x16.jpg");

            PushButtonData pbGreen = new PushButtonData("GreenCmd", "Green", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsGreenCmd");
            PushButton pbGreen1 = sweetPanel.AddItem(pbGreen) as PushButton;
            pbGreen1.ItemText = "Green";
            pbGreen1.ToolTip = "Green";
            pbGreen1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.green_21x21.jpg");
            pbGreen1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.green_16x16.jpg");

            PushButtonData pbGalleries = new PushButtonData("GalleriesCmd", "Galleries", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsGalleriesCmd");
            PushButton pbGalleries1 = sweetPanel.AddItem(pbGalleries) as PushButton;
            pbGalleries1.ItemText = "Galleries";
            pbGalleries1.ToolTip = "Galleries";
            pbGalleries1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.galleries_21x21.jpg");
            pbGalleries1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.galleries_16x16.jpg");

            // No SweetTagitTIP button is added here, so on this tab SetLoginButtons only switches
            // the sign-in, account, and help items and enables or disables the rest.
            RibbonPanel accountPanel = _cachedUiCtrApp.CreateRibbonPanel(sweetsDevRibbonName, "Account");
            PushButtonData pbSignIn = new PushButtonData("LoginCmd", "Sign In", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsLoginCmd");
            PushButton pbSignIn1 = accountPanel.AddItem(pbSignIn) as PushButton;
            pbSignIn1.ItemText = "Sign In";
            pbSignIn1.ToolTip = "Sign in to Sweets Account";
            pbSignIn1.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.profile_21x21.jpg");
            pbSignIn1.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.profile_16x16.jpg");

            //SweetsAccount pulldown
            PulldownButtonData pbAcctPulldown = new PulldownButtonData("AccountPulldown", "Account");
            PulldownButton sweetAccount = accountPanel.AddItem(pbAcctPulldown) as PulldownButton;
            sweetAccount.ItemText = "Account";
            sweetAccount.ToolTip = "View Sweets Account";
            sweetAccount.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.profile_21x21_Green.jpg");
            sweetAccount.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.profile_16x16.jpg");
            // account settings
            PushButtonData pbAcctSettings = new PushButtonData("AccountSettingsCmd", "Account Settings", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsAccountCmd");
            PushButton swtAcctSettings = sweetAccount.AddPushButton(pbAcctSettings);
            swtAcctSettings.ItemText = "Account Settings";
            swtAcctSettings.ToolTip = "View Sweets Account";
            // sweets logout
            PushButtonData swtLogOutBtn = new PushButtonData("LogoutCmd", "Sign Out", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsLogoutCmd");
            PushButton swtLogOut = sweetAccount.AddPushButton(swtLogOutBtn);
            swtLogOut.ItemText = "Sign Out";
            swtLogOut.ToolTip = "Sign Out from Sweets Account";
            // Environment
            PushButtonData swtEnvironmentBtn = new PushButtonData("EnvironmentCmd", "Environment", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsEnvironmentCmd");
            PushButton swtEnvironment = sweetAccount.AddPushButton(swtEnvironmentBtn);
            swtEnvironment.ItemText = "Environment";
            swtEnvironment.ToolTip = "Change environment";

            //Help pulldown
            PulldownButtonData pbHelpPulldown = new PulldownButtonData("HelpPullDown", "HelpPullDown");
            PulldownButton swtHelp = accountPanel.AddItem(pbHelpPulldown) as PulldownButton;
            swtHelp.ItemText = "Help";
            swtHelp.ToolTip = "Help";
            swtHelp.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.help_21x21.jpg");
            swtHelp.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.help_16x16.jpg");

            //  Help
            PushButtonData pbHelpCmd = new PushButtonData("HelpCmd", "Help", Assembly.GetExecutingAssembly().Location, "RalmeNo.SweetsHelpCmd");
            PushButton helpCmd = swtHelp.AddPushButton(pbHelpCmd);
            helpCmd.ItemText = "Help";
            helpCmd.ToolTip = "Help";
            helpCmd.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.help_21x21.jpg");
            helpCmd.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.help_16x16.jpg");
            helpCmd.SetContextualHelp(contextHelp);
            // About the Sweets App
            PushButtonData pbAbout = new PushButtonData("About", "About", Assembly.GetExecutingAssembly().Location, "RalmeNo.Commands.AboutSweets");
            PushButton btnAbout = swtHelp.AddPushButton(pbAbout);
            btnAbout.ItemText = "About Sweets App";
            btnAbout.ToolTip = "About Sweets Application";
            btnAbout.LargeImage = AlviRo.JpgImageSource(@"RalmeNo.Resources.sweetslogo24x24.jpg");
            btnAbout.Image = AlviRo.JpgImageSource(@"RalmeNo.Resources.sweetslogo24x24.jpg");


            RibbonPanel debugPanel = _cachedUiCtrApp.CreateRibbonPanel(sweetsDevRibbonName, "Debug");
            // BELSADEX Search
            PushButtonData pbBelsadexSearch = new PushButtonData("BelsadexSearchCmd", "pTAG", Assembly.GetExecutingAssembly().Location, BelsadexAddinObj.GetType().FullName);
            PushButton btnBelsadexSearch = debugPanel.AddItem(pbBelsadexSearch) as PushButton;
            btnBelsadexSearch.ItemText = "pTAG";
            btnBelsadexSearch.ToolTip = "Sweets App Search Debug";
            btnBelsadexSearch.LargeImage = AlviRo.PngImageSource(@"RalmeNo.Resources.BELSADEX_Global.png");

            // Holds a pulldown with three post-data commands; its name has no special case, so it
            // is enabled only while signed in.
            RibbonPanel additionalFeaturesPanel = _cachedUiCtrApp.CreateRibbonPanel(sweetsDevRibbonName, "Additional Features");
            //Send PD
            PulldownButtonData pbSendPD = new PulldownButtonData("SendPDPulldown", "SendPDPullDown");
            PulldownButton sendPD = additionalFeaturesPanel.AddItem(pbSendPD) as PulldownButton;
            sendPD.ItemText = "Send\nPostData";
            sendPD.ToolTip = "Send PostData to server";
            sendPD.LargeImage = AlviRo.PngImageSource(@"RalmeNo.Resources.File-Send-icon_32x32.png");
            sendPD.Image = AlviRo.PngImageSource(@"RalmeNo.Resources.File-Send-icon_16x16.png");
            //PD current model
            PushButtonData pbSendPDCurrent = new PushButtonData("SendPD", "SendPD", Assembly.GetExecutingAssembly().Location, "RalmeNo.Commands.SendPostData");
            PushButton sendPDCurrentModel = sendPD.AddPushButton(pbSendPDCurrent);
            sendPDCurrentModel.ItemText = "From Current Model";
            sendPDCurrentModel.ToolTip = "Send Postdata from Current Model";
            sendPDCurrentModel.LargeImage = AlviRo.PngImageSource(@"RalmeNo.Resources.File-Send-icon_32x32.png");
            sendPDCurrentModel.Image = AlviRo.PngImageSource(@"RalmeNo.Resources.File-Send-icon_16x16.png");
            //PD multiple files
            PushButtonData pbSendPDMultiFile = new PushButtonData("SendPDMultiFiles", "SendMultiPD", Assembly.GetExecutingAssembly().Location, "RalmeNo.Commands.SendMultiPostData");
            PushButton sendPDMulModel = sendPD.AddPushButton(pbSendPDMultiFile);
            sendPDMulModel.ItemText = "From Multiple Files";
            sendPDMulModel.ToolTip = "Send Postdata from multiple Model files";
            sendPDMulModel.LargeImage = AlviRo.PngImageSource(@"RalmeNo.Resources.Files-Send-icon_32x32.png");
            sendPDMulModel.Image = AlviRo.PngImageSource(@"RalmeNo.Resources.Files-Send-icon_16x16.png");
            //Save Postdata
            PushButtonData pbSavePostdata = new PushButtonData("SavePostdata", "Save Postdata", Assembly.GetExecutingAssembly().Location, "RalmeNo.Commands.SavePostData");
            PushButton savePostdata = sendPD.AddPushButton(pbSavePostdata);
            savePostdata.ItemText = "Save Postdata";
            savePostdata.ToolTip = "Save Postdata to File";
            savePostdata.LargeImage = AlviRo.PngImageSource(@"RalmeNo.Resources.Save_24x24.png");
            savePostdata.Image = AlviRo.PngImageSource(@"RalmeNo.Resources.Save_16x16.png");

            return sweetPanel;
        }
        /// <summary>
        /// Records where the search came from in PluginSource, then calls the keyword command with
        /// the UIApplication from the event args and the box's current text.
        /// </summary>
        private static void TextBoxEnterPressed(object sender, Autodesk.Revit.UI.Events.TextBoxEnterPressedEventArgs e)
        {
            PluginSource = PluginSrcSweetsName;
            TextBox text = sender as TextBox;
            string searchKeyword = text.Value.ToString();

            SweetsSearchKeywordCmd.DisplaySweetTaggingItemSelectDialog(e.Application, searchKeyword);
        }
        /// <summary>
        ///  return true if the element selected is one of the known category in UOM
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <returns></returns>
        public static bool GetSelecetedElement(UIDocument uiDoc)
        {
            // Returns false without touching SelectedElement when there is no document.
            if (uiDoc == null)
            {
                return false;
            }

            try
            {
                // check if the current project is saved to a file, otherwise may not have a projectid
                if (string.IsNullOrEmpty(uiDoc.Document.PathName))
                {
                    // An unsaved document has an empty PathName; the user is told to save, and the
                    // method returns false before any selection happens.
                    TaskDialog.Show("Sweets Product Data", "Project file has not been saved since it was created. Please save the project file and run the command again");
                    return false;
                }

                ICollection<ElementId> selelectedIds = uiDoc.Selection.GetElementIds();
                // With nothing preselected the user is prompted to pick; with a preselection no
                // prompt appears, and the code filters what is already selected.
                if (selelectedIds.Count == 0)
                {
                    // Loops until the picked element is in a known category, so clicking an
                    // unsupported element simply prompts again. Pressing Escape makes PickObject
                    // throw, and the catch turns that into false.
                    while (true)
                    {
                        Reference elemRef = uiDoc.Selection.PickObject(ObjectType.Element, "Pick Sweets known family instance to add a TAG");
                        SelectedElement = uiDoc.Document.GetElement(elemRef);
                        if (SelectedElement != null && AlviRo.IsKnownCategory(SelectedElement.Category.Name))
                            break;
                    }
                }
                else
                {
                    // Restricting the collector to the selected ids means only preselected
                    // elements are tested against the filter.
                    FilteredElementCollector preSelectedElements = new FilteredElementCollector(uiDoc.Document, selelectedIds);
                    LogicalOrFilter orFilter = AlviRo.GetSweetLogicalOrFilter();
                    // FirstElement returns null when no selected element passes the filter; if
                    // several pass, the first one the collector yields is kept.
                    SelectedElement = preSelectedElements.WherePasses(orFilter).FirstElement();
                    // A second check by category name: an element that passes the filter but whose
                    // category name IsKnownCategory rejects is reset to null.
                    if (SelectedElement != null && !AlviRo.IsKnownCategory(SelectedElement.Category.Name))
                        SelectedElement = null;
                }

                // Only the preselection path can reach this point with null, because the pick loop
                // exits only with a supported element.
                if (SelectedElement == null)
                {
                    TaskDialog.Show("Sweets Product Data", "This Category is currently not supported by the Sweets App for Revit, please check back later for future release support.", TaskDialogCommonButtons.Ok);
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception, including a cancelled pick, gives false, and SelectedElement may
                // still hold an element from an earlier call.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Downloads a page that reports the caller's public address and returns the first run of
        /// four dot-separated groups of one to three digits. With no network, or when no run
        /// matches (Matches()[0] then throws), the catch returns an empty string.
        /// </summary>
        private static string GetExternalIP()
        {
            string externalIP = string.Empty;
            try
            {
                externalIP = new WebClient().DownloadString("http://checkip.dyndns.org/");
                externalIP = new Regex(@"\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}").Matches(externalIP)[0].ToString();
            }
            catch (Exception)
            {
                externalIP = string.Empty;
            }
            return externalIP;
        }
        /// <summary>
        /// Returns FileVersion from the file's version resource, which can differ from the assembly
        /// version and is null when the file has no version resource.
        /// </summary>
        private static string GetAssemblyVersion()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            return fileVersionInfo.FileVersion;
        }
    }
}
