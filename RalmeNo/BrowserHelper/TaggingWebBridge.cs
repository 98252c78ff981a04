/*
 * Connects a browser page to the open Revit model. Public methods receive product data or a
 * download URL from script, close the hosting dialog, and then either write the data as parameters
 * onto an element's type, family, room or materials, or load downloaded families. WebClick feeds
 * TagElements, which routes to material tagging or to SetSweetsParamsOnFamily; that method
 * dispatches by element kind. System types, rooms and materials get shared project parameters
 * bound by RawCreateProjectParameter and set inside transactions. Loadable families are edited in
 * a family document, saved to disk and reloaded into the project. Fields such as _familyType,
 * _imageFullPath and _familyDocFullPath carry state between these steps, so their order matters.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Mechanical;
using Ionic.Zip;
using RalmeNo.Dialogs;
using RalmeNo.Utilities;
using Form = System.Windows.Forms.Form;
// ReSharper disable FunctionComplexityOverflow
// ReSharper disable UnusedMember.Local

namespace RalmeNo.BrowserHelper
{
    /// <summary>
    /// ComVisible exposes this class's public members through COM, so script in a hosted browser
    /// page can call methods such as WebClick and WebClickToInsertFamily on the object directly.
    /// Each instance holds one UI document, an optional preselected element, an optional dialog to
    /// close and an optional view model to refresh. The same instance can serve several clicks, and
    /// the fields below keep their values between them.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TaggingWebBridge
    {
        #region Private data

        /// <summary>
        /// The active UI document. Every tagging and loading step reads its Document, and the
        /// Document's PathName seeds the project folder in SetupFileDirectoryInfo.
        /// </summary>
        private UIDocument _mUiDoc;
        /// <summary>
        /// Starts true and is set false only when the project folder carries the ReadOnly
        /// attribute. An unsaved project keeps true. When it is false, SaveFamilyDocument always
        /// asks the user where to save instead of writing to the default path.
        /// </summary>
        private bool _hasWriteAccessToDir = true;
        private readonly ExternalCommandData _mCommandData;
        /// <summary>
        /// Image URL taken from the last WebClick payload. DownloadImageFileForElement and
        /// CreateImageFileName read it, so while it is empty no image is ever downloaded and those
        /// steps return false or empty.
        /// </summary>
        private string _imageUrlForDownload = string.Empty;
        /// <summary>
        /// Folder of the saved project file. It stays empty when the project has never been saved.
        /// It is the base for the Downloads folder and for the default family folders built by
        /// CreateDefaultFamilyDocFolder.
        /// </summary>
        private string _projectFileFolder = string.Empty;
        /// <summary>
        /// Disk path where the edited family document was last saved. SaveFamilyDocument sets it,
        /// and the user's choice in a save dialog can replace it. It then names the image file and
        /// is overwritten again when the type image is added.
        /// </summary>
        private string _familyDocFullPath = string.Empty;
        /// <summary>
        /// Local path of the last downloaded product image. DownloadImageFileForElement sets it,
        /// and both type-image update methods read it. Those methods return without change when no
        /// file exists at this path.
        /// </summary>
        private string _imageFullPath = string.Empty;
        /// <summary>
        /// Name of the family type being tagged. System types store FamilyName_Name; for example,
        /// family 'Basic Wall' with type 'Exterior' gives 'Basic Wall_Exterior'. Loadable families
        /// store the symbol or instance name. It selects or creates the type edited in the family
        /// document and is part of the image file name. When it is empty, the family-symbol path
        /// returns at once.
        /// </summary>
        private string _familyType = string.Empty;
        /// <summary>
        /// Element to tag. When it is null, WebClick asks the user to pick one and keeps the picked
        /// element here, so later clicks on the same instance reuse it without asking again.
        /// </summary>
        private Element _mSelFamInst;
        /// <summary>
        /// Dialog hosting the browser page. When it is set, both web click handlers close its
        /// window with DialogResult true before any picking, downloading or transaction starts.
        /// </summary>
        private readonly BrowserViewDlg _mDlg;
        /// <summary>
        /// Result of the last SaveFamilyDocument call in the family-symbol path. The type image is
        /// written into the family file only when that save succeeded.
        /// </summary>
        private bool _familyDocSavedSuccess;
        /// <summary>
        /// Optional view model. When it is set, its SelectedTaggingItem decides between material
        /// tagging and element tagging, and it is told of written values and asked to refresh its
        /// grid after each tag.
        /// </summary>
        private ViewModelBase _viewModelObject;

        #endregion

        #region Constructors

        /// <summary>
        /// Each constructor stores the references it is given and then calls
        /// SetupFileDirectoryInfo, so the project folder and the write-access flag are known before
        /// any download or save. This form has no dialog and no view model, so a web click closes
        /// nothing and tagging always takes the element/type path.
        /// </summary>
        public TaggingWebBridge(UIDocument doc, Element familyInstant)
        {
            _mUiDoc = doc;
            _mSelFamInst = familyInstant;
            SetupFileDirectoryInfo();
        }

        /// <summary>
        /// No element is given, so the first WebClick makes the user pick a target before anything
        /// is tagged.
        /// </summary>
        public TaggingWebBridge(UIDocument doc, BrowserViewDlg Dlg)
        {
            _mUiDoc = doc;
            _mDlg = Dlg;
            SetupFileDirectoryInfo();
        }

        /// <summary>
        /// With a preselected element, WebClick skips picking and only closes the dialog before
        /// tagging.
        /// </summary>
        public TaggingWebBridge(UIDocument doc, Element familyInstant, BrowserViewDlg Dlg)
        {
            _mUiDoc = doc;
            _mSelFamInst = familyInstant;
            _mDlg = Dlg;
            SetupFileDirectoryInfo();
        }

        /// <summary>
        /// Full form: the view model enables material tagging and grid refreshes, and the dialog is
        /// closed on each web click.
        /// </summary>
        public TaggingWebBridge(UIDocument doc, Element familyInstant, ViewModelBase viewModelObject, BrowserViewDlg Dlg)
        {
            _mUiDoc = doc;
            _mSelFamInst = familyInstant;
            _viewModelObject = viewModelObject;
            _mDlg = Dlg;
            SetupFileDirectoryInfo();
        }


        /// <summary>
        /// Same as the full form but without a dialog, so nothing is closed when a web click
        /// arrives.
        /// </summary>
        public TaggingWebBridge(UIDocument doc, Element familyInstant, ViewModelBase viewModelObject)
        {
            _mUiDoc = doc;
            _mSelFamInst = familyInstant;
            _viewModelObject = viewModelObject;
            SetupFileDirectoryInfo();
        }

        /// <summary>
        /// Derives the project folder from the document path. An unsaved document has an empty
        /// PathName, which leaves the folder empty and write access at its default of true. Only
        /// the folder's ReadOnly attribute is checked, not actual file-system permissions.
        /// </summary>
        private void SetupFileDirectoryInfo()
        {
            if (!String.IsNullOrEmpty(_mUiDoc.Document.PathName))
            {
                FileInfo fi = new FileInfo(_mUiDoc.Document.PathName);
                _projectFileFolder = fi.DirectoryName;
                if (!String.IsNullOrEmpty(_projectFileFolder))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(_projectFileFolder);
                    _hasWriteAccessToDir = ((dirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) ? false : true;
                }
            }
        }

        #endregion

        #region Event Handlers   
        /// <summary>
        /// This method is executed when the Place it button is clicked and  the tags need to be updated on the src family .
        /// </summary>
        /// <param name="productInfo"></param>
        public void WebClick(string productInfo)
        {
            // The payload is six fields joined by '+', in the order manufacturer, model, cost,
            // product URL, image URL and assembly code. For example, 'M1+X-100+250+u1+i1.png+0811'
            // gives mname 'M1', cost '250' and code '0811'. Fewer than six fields makes the index
            // access throw before the dialog is closed. A '+' inside a value shifts every later
            // field by one.
            string[] formContents = productInfo.Split('+');
            string mname = formContents[0];
            string pname = formContents[1];
            string cost = formContents[2];
            string url = formContents[3];
            string img = formContents[4];
            string code = formContents[5];

            // Kept in a field because the image is downloaded deeper in the call chain, after the
            // type name has been worked out.
            _imageUrlForDownload = img;
            
            // The hosting window is closed with DialogResult true before the pick prompt or any
            // transaction starts, so the modal browser dialog is ended first.
            if (_mDlg != null)
            {
                var browserViewDlg = Window.GetWindow(_mDlg);
                if (browserViewDlg != null)
                {
                    browserViewDlg.DialogResult = true;
                    browserViewDlg.Close();
                }
            }


            if (_mSelFamInst == null)
            {
                try
                { 
                    // Repeats until the user picks an element whose category name passes
                    // IsKnownCategory. Picks of any other element are ignored and the prompt
                    // appears again. Pressing Escape raises OperationCanceledException, which ends
                    // the whole click with nothing tagged.
                    while (true)
                    {
                        // Pick known family instance , to which data to be added
                        Reference pickedObject = _mUiDoc.Selection.PickObject(ObjectType.Element, "Pick Sweets known family instance to add a TAG");
                        _mSelFamInst = _mUiDoc.Document.GetElement(pickedObject);
                        if (_mSelFamInst != null && _mSelFamInst.Category.Name.IsKnownCategory())
                            break;
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // FOR ESCAPE button; a rejected pick is not kept for a later click
                    _mSelFamInst = null;
                    return;
                }
            }
       
            // Tagging and the follow-up AlviRo.SendPostData run only once a target exists, and
            // SendPostData runs only if TagElements did not throw. Any exception from either,
            // including ones rethrown after a transaction rollback, is shown in a dialog instead
            // of escaping to the script caller.
            try
            {
                TagElements(_mUiDoc.Document, url, img, mname, pname, cost, code, _mSelFamInst);
                AlviRo.SendPostData(_mUiDoc);
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Sweets App ", ex.Message);            
            }
        }

        /// <summary>
        /// Downloads a zip from the given URL into the project's Downloads folder and extracts the
        /// entries that resolve inside it. It then loads every .rfa entry into the project, asks
        /// before replacing families that already exist, and finally prompts the user to place an
        /// instance of the last loaded family.
        /// </summary>
        public void WebClickToInsertFamily(string urlToFile)
        {     
            if (_mDlg != null)
            {
                var browserViewDlg = Window.GetWindow(_mDlg);
                if (browserViewDlg != null)
                {
                    browserViewDlg.DialogResult = true;
                    browserViewDlg.Close();
                }
            }

            try
            {
                // CreateDefaultFamilyDocFolder is an extension on the project folder string. Its
                // result is the folder used for both the download and the extraction.
                string downloadsFolderPath = _projectFileFolder.CreateDefaultFamilyDocFolder("Downloads");
                // The file name is the text after the last slash or backslash; for example,
                // 'files/Chair.zip' gives 'Chair.zip'. A URL with no separator keeps the whole
                // string, because LastIndexOfAny returns -1 and Substring(0) is taken.
                string modelName = urlToFile.Substring(urlToFile.LastIndexOfAny(new[] { '/', '\\' }) + 1);
                string zipFilePath = Path.Combine(downloadsFolderPath, modelName);
                System.Net.WebClient client = new System.Net.WebClient();
                // DownloadFile blocks until the transfer ends and replaces any file of the same
                // name. A failure throws into the outer catch and shows its message.
                client.DownloadFile(urlToFile, zipFilePath);

                // The saved file is checked again. When it is missing, the user is told and
                // nothing is extracted or loaded.
                if (string.IsNullOrEmpty(zipFilePath) || !File.Exists(zipFilePath))
                {
                    var msg = "Downloaded file does not exists. Please download it again.";
                    TaskDialog.Show("No file found", msg);
                    return;
                }

                // rfaCollection holds the .rfa entry names to load. readCollection holds every
                // accepted entry name, so older extracted copies can be deleted before the new
                // extraction.
                var rfaCollection = new List<string>();
                var readCollection = new List<string>();
                using (ZipFile zip = ZipFile.Read(zipFilePath))
                {
                    foreach (ZipEntry e in zip)
                    {
                        // Any entry whose combined path would land outside the Downloads folder,
                        // such as '../x.rfa', is skipped here and again at extraction. Only files
                        // under that folder are listed, deleted or written.
                        if (!IsPathInsideFolder(downloadsFolderPath, e.FileName))
                        {
                            continue;
                        }
                        readCollection.Add(e.FileName);
                        // The suffix match is case-sensitive, so an entry ending in '.RFA' is
                        // extracted but never loaded.
                        if (e.FileName.EndsWith(".rfa"))
                        {
                            rfaCollection.Add(e.FileName);
                        }
                    }

                    // When there is no family file, nothing is deleted or extracted and the method
                    // returns after a message.
                    if (!rfaCollection.Any())
                    {
                        var msg = "Downloaded file does not contain family document.";
                        TaskDialog.Show("No family document", msg);
                        return;
                    }

                    // Delete and existing files in the Downloads folder (Deleting all previous downloads is set as the default setting)
                    // It will help to compare the downloaded family with family in the model
                    foreach (var fi in readCollection)
                    {
                        // Entry names are relative paths, so Combine maps each one onto the exact
                        // place the extraction below will write to.
                        var fileToDelete = Path.Combine(downloadsFolderPath, fi);
                        if (File.Exists(fileToDelete))
                        {
                            File.Delete(fileToDelete);
                        }
                    }

                    // Extraction repeats the folder check and overwrites silently. That matches
                    // the deletions just made, so every extracted file comes from this zip.
                    foreach (ZipEntry e in zip)
                    {
                        if (IsPathInsideFolder(downloadsFolderPath, e.FileName))
                        {
                            e.Extract(downloadsFolderPath, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                }

                // Holds whatever the last LoadFamily or reload call returned. It decides which
                // family is offered for placement at the end.
                Family family = null;
                List<FilePath> filePathCollection = new List<FilePath>();
                // All first-time loads share one transaction. An exception from any load rolls
                // back every load in the batch and ends the method after a message.
                using (Transaction tr = new Transaction(_mUiDoc.Document, "load family"))
                {
                    try
                    {
                        tr.Start();
                        foreach (var file in rfaCollection)
                        {
                            var filePath = Path.Combine(downloadsFolderPath, file);
                            if (File.Exists(filePath))
                            {
                                // LoadFamily returns false when the family was not newly loaded.
                                // In that case the file name is used to look for a same-named
                                // family, which decides whether a replacement is offered.
                                var isNewLoad = _mUiDoc.Document.LoadFamily(filePath, out family);
                                if (!isNewLoad)
                                {
                                    var name = Path.GetFileNameWithoutExtension(filePath);
                                    if (!string.IsNullOrEmpty(name))
                                    {
                                        // The lookup uses the file name without its extension; for
                                        // example, 'Chair.rfa' looks for a Family named 'Chair'. A
                                        // family already loaded under another name is not found,
                                        // so no replacement is offered for it.
                                        var result = _mUiDoc.Document.FindElementByName(typeof(Family), name);
                                        if (result != null)
                                        {
                                            var msg = string.Format("Family name, {0} already exits.\nDo you want to replace the family ?", name);
                                            // The default button is No, so only an explicit Yes
                                            // queues the file for the reload pass below.
                                            var userResponse = TaskDialog.Show("Family exits", msg, TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No, TaskDialogResult.No);
                                            if (userResponse == TaskDialogResult.Yes)
                                            {
                                                FilePath p = new FilePath(filePath);
                                                filePathCollection.Add(p);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        tr.Commit();
                    }
                    catch (Exception e2)
                    {
                        tr.RollBack();
                        var msg = string.Format("Error in loading Family Document. {0}", e2.Message);
                        TaskDialog.Show("Error in loading Family Doc", msg);
                        return;
                    }

                }

          
                    // Reload Family documents only after the load transaction is committed . This is to avoid a Document locked error
                    foreach (var filePath in filePathCollection)
                    {
                        // Each queued file is opened as its own family document, loaded into the
                        // project with a FamilyOption created from true, and then closed. A null
                        // result throws, which ends the loop and shows the message from the outer
                        // catch.
                        var famDoc = _mUiDoc.Application.Application.OpenDocumentFile(filePath, new OpenOptions());
                        family = famDoc.LoadFamily(_mUiDoc.Document, new FamilyOption(true));
                        famDoc.Close();
                        if (family == null)
                        {
                            throw new Exception("Loading family document failed.");
                        }
                    }
                    
                    // Placement is prompted only when there are zero or one replacements; with two
                    // or more, nothing is placed. In the zero case, family is the result of the
                    // last LoadFamily call. With three new files, for example, that is the third
                    // file's family.
                    if (filePathCollection.Count == 0 || filePathCollection.Count == 1)
                    {
                        if (family != null && family.GetFamilySymbolIds().Any())
                        {
                            // The first symbol id returned for the family is used, and only a
                            // FamilySymbol element is offered.
                            var elementId = family.GetFamilySymbolIds().ToList()[0];
                            var familySymbol = _mUiDoc.Document.GetElement(elementId) as FamilySymbol;
                            if (familySymbol != null)
                            {
                                // Starts Revit's interactive placement of that type in the active
                                // view.
                                _mUiDoc.PromptForFamilyInstancePlacement(familySymbol);
                            }
                        }
                    }
 
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Sweets App ", ex.Message);
            }
        }

        /// <summary>
        /// Routes one set of product values to material tagging when the view model's selected item
        /// is a material, and otherwise to element or type tagging. The view model grid is
        /// refreshed afterwards either way. downloadImage only reaches the element path.
        /// deletePropFeilds asks each path to remove the URL parameters rather than write them,
        /// where that path supports it.
        /// </summary>
        public void TagElements(Document doc, string url, string imageurl, string manufactureName, string modelName, string cost, string code, Element element, bool downloadImage = true, bool deletePropFeilds = false)
        {
            if (_viewModelObject != null && _viewModelObject.SelectedTaggingItem.IsMaterial)
            {
                SetSweetsTagToMaterials(_mUiDoc.Document, url, imageurl, manufactureName, modelName, cost, code,
                    element, deletePropFeilds);
            }
            else
            {
                SetSweetsParamsOnFamily(_mUiDoc.Document, url, imageurl, manufactureName, modelName, cost, code,
                    element, downloadImage, deletePropFeilds);
            }

            if (_viewModelObject != null)
            {
                _viewModelObject.UpdateProductTagEditorGrid();
            }
        }

        /// <summary>
        /// Called through JavaScript bridge with the product url
        /// selected in the web view page.
        /// </summary>
        /// <param name="product_url">The product url selected in web view.</param>
        public void sweets_enable(string product_url)
        {
            UIApplication uiApp = _mUiDoc.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Document projectDoc = uiDoc.Document;
        }

        #endregion

        #region Methods for Tagging Elements or families 
                      
        /// <summary>
        /// Chooses a tagging path by element kind, checked in order. IsSupportedSystemFamily wins
        /// first. Any SpatialElement, such as a room, space or area, is bound against the Rooms
        /// category with instance parameters. A FamilySymbol is tagged directly, and anything else
        /// goes to the family-instance path. Rooms get false for downloadImage, so no image is
        /// fetched for them from here.
        /// </summary>
        public void SetSweetsParamsOnFamily(Document doc, string url, string imageurl, string mName, string pName, string cost, string code, Element element, bool downloadImage = true, bool deletePropFeilds = false)
        {
            if (element.IsSupportedSystemFamily())
            {
                SetSweetsPropsOnSystemFamilies(doc, element, url, imageurl, mName, pName, cost, code, downloadImage, deletePropFeilds);
            }
            else if (element is SpatialElement)
            {
                var re = element as SpatialElement;
                SetSweetsPropsOnRoom(doc, re, BuiltInCategory.OST_Rooms, url, imageurl, mName, pName, cost, code, false, deletePropFeilds);
            }
            else if (element is FamilySymbol)
            {
                var fs = element as FamilySymbol;
                // The symbol's own name becomes the family type that is selected or created in the
                // family editor.
                _familyType = fs.Name;
                SetSweetsPropsOnFamilySymbol(doc, fs, url, imageurl, mName, pName, cost, code, downloadImage, deletePropFeilds);
            }
            else
            {
                SetSweetsPropsOnFamilyInstance(doc, element, url, imageurl, mName, pName, cost, code, downloadImage, deletePropFeilds);
            }
        }

        /// <summary>
        /// Looks up the type for each supported system kind, records FamilyName_Name in
        /// _familyType, and forwards the type with the matching built-in category. The checks are
        /// separate ifs rather than else-ifs. An element that matches none of them leaves
        /// _familyType empty and nothing is written. deletePropFeilds is not forwarded, so this
        /// path always writes values.
        /// </summary>
        private void SetSweetsPropsOnSystemFamilies(Document doc, Element element, string url, string imageurl, string mName, string pName, string cost, string code, bool downloadImage = true, bool deletePropFeilds = false)
        {
            if (doc == null || element == null) return;
            // Reset so that a name from an earlier call cannot be reused for this element's image
            // file.
            _familyType = string.Empty;
            // Checking wall type 
            if (element is Wall)
            {
                var elem = element as Wall;
                // The type name joins family and type names; for example, 'Basic Wall' and
                // 'Exterior' give 'Basic Wall_Exterior', which later appears in the image file
                // name.
                _familyType = string.Format("{0}_{1}", elem.WallType.FamilyName, elem.WallType.Name);
                SetSweetsPropsOnSystemFamily(doc, elem.WallType, BuiltInCategory.OST_Walls, url, imageurl, mName, pName,
                    cost,
                    code, downloadImage);
            }
            // checking floor type 
            if (element is Floor)
            {
                var elem = element as Floor;
                _familyType = string.Format("{0}_{1}", elem.FloorType.FamilyName, elem.FloorType.Name);
                SetSweetsPropsOnSystemFamily(doc, elem.FloorType, BuiltInCategory.OST_Floors, url, imageurl, mName,
                    pName,  cost, code, downloadImage);
            }
            // checking slab edge type 
            if (element is SlabEdge)
            {
                var elem = element as SlabEdge;
                _familyType = string.Format("{0}_{1}", elem.SlabEdgeType.FamilyName, elem.SlabEdgeType.Name);
                SetSweetsPropsOnSystemFamily(doc, elem.SlabEdgeType, BuiltInCategory.OST_EdgeSlab, url, imageurl, mName,
                    pName, cost, code, downloadImage);
            }
            // checking ceiling type 
            if (element is Ceiling)
            {
                var elem = element as Ceiling;
                // The ceiling's type is fetched through its type id. A result that is not a
                // CeilingType is skipped without tagging.
                var id = elem.GetTypeId();
                var ceilingType = doc.GetElement(id) as CeilingType;
                if (ceilingType != null)
                {
                    _familyType = string.Format("{0}_{1}", ceilingType.FamilyName, ceilingType.Name);
                    var category = BuiltInCategory.OST_Ceilings;
                    // Ceiling types whose family is named 'Roof Soffit' have their parameters
                    // bound to the roof soffit category instead of ceilings.
                    if (ceilingType.FamilyName == "Roof Soffit")
                    {
                        category = BuiltInCategory.OST_RoofSoffit;
                    }
                    SetSweetsPropsOnSystemFamily(doc, ceilingType, category, url, imageurl, mName, pName, cost, code, downloadImage);
                }

            }
            // checking roof type 
            if (element is RoofBase)
            {
                var elem = element as RoofBase;
                _familyType = string.Format("{0}_{1}", elem.RoofType.FamilyName, elem.RoofType.Name);
                SetSweetsPropsOnSystemFamily(doc, elem.RoofType, BuiltInCategory.OST_Roofs, url, imageurl, mName,
                    pName,  cost, code, downloadImage);
            }
            // checking Gutter
            if (element is Gutter)
            {
                var elem = element as Gutter;
                _familyType = string.Format("{0}_{1}", elem.GutterType.FamilyName, elem.GutterType.Name);
                SetSweetsPropsOnSystemFamily(doc, elem.GutterType, BuiltInCategory.OST_Gutter, url, imageurl, mName,
                    pName,
                    cost, code, downloadImage);
            }
            // checking Fascia
            if (element is Fascia)
            {
                var elem = element as Fascia;
                _familyType = string.Format("{0}_{1}", elem.FasciaType.FamilyName, elem.FasciaType.Name);
                SetSweetsPropsOnSystemFamily(doc, elem.FasciaType, BuiltInCategory.OST_Fascia, url, imageurl, mName,
                    pName,
                    cost, code, downloadImage);
            }
            // checking pipeType
            if (element is Pipe)
            {
                var elem = element as Pipe;
                _familyType = string.Format("{0}_{1}", elem.PipeType.FamilyName, elem.PipeType.Name);
                SetSweetsPropsOnSystemFamily(doc, elem.PipeType, BuiltInCategory.OST_PipeCurves, url, imageurl, mName,
                    pName, cost, code, downloadImage);
            }
            // checking WireType
            if (element is Wire)
            {
                var elem = element as Wire;
                var id = elem.GetTypeId();
                var wireType = doc.GetElement(id) as WireType;
                if (wireType != null)
                {
                    _familyType = string.Format("{0}_{1}", wireType.FamilyName, wireType.Name);
                    SetSweetsPropsOnSystemFamily(doc, wireType, BuiltInCategory.OST_Wire, url, imageurl, mName, pName,
                        cost, code, downloadImage);
                }

            }
            // checking DuctType
            if (element is Duct)
            {
                var elem = element as Duct;
                _familyType = string.Format("{0}_{1}", elem.DuctType.FamilyName, elem.DuctType.Name);
                SetSweetsPropsOnSystemFamily(doc, elem.DuctType, BuiltInCategory.OST_DuctCurves, url, imageurl, mName,
                    pName, cost, code, downloadImage);
            }
            // checking Flex Duct
            if (element is FlexDuct)
            {
                var elem = element as FlexDuct;
                _familyType = string.Format("{0}_{1}", elem.FlexDuctType.FamilyName, elem.FlexDuctType.Name);
                SetSweetsPropsOnSystemFamily(doc, elem.FlexDuctType, BuiltInCategory.OST_FlexDuctCurves, url, imageurl,
                    mName,
                    pName, cost, code, downloadImage);
            }
            // checking Flex Pipe
            if (element is FlexPipe)
            {
                var elem = element as FlexPipe;
                _familyType = string.Format("{0}_{1}", elem.FlexPipeType.FamilyName, elem.FlexPipeType.Name);
                SetSweetsPropsOnSystemFamily(doc, elem.FlexPipeType, BuiltInCategory.OST_FlexPipeCurves, url, imageurl,
                    mName,
                    pName, cost, code, downloadImage);
            }
            // checking Mullion
            if (element is Mullion)
            {
                var elem = element as Mullion;
                _familyType = string.Format("{0}_{1}", elem.MullionType.FamilyName, elem.MullionType.Name);
                // Mullion types, and panel types below, pass false, so no image is downloaded for
                // them even when downloadImage is true.
                SetSweetsPropsOnSystemFamily(doc, elem.MullionType, BuiltInCategory.OST_CurtainWallMullions, url,
                    imageurl, mName,
                    pName, cost, code, false);
            }

            // checking Panel
            if (element is Panel)
            {
                var elem = element as Panel;
                _familyType = string.Format("{0}_{1}", elem.PanelType.FamilyName, elem.PanelType.Name);
                SetSweetsPropsOnSystemFamily(doc, elem.PanelType, BuiltInCategory.OST_CurtainWallPanels, url, imageurl,
                    mName,
                    pName, cost, code, false);
            }
            // Checking Stairs
            if (element is Stairs)
            {
                var elem = element as Stairs;
                var id = elem.GetTypeId();
                var stairType = doc.GetElement(id) as StairsType;
                if (stairType != null)
                {
                    _familyType = string.Format("{0}_{1}", stairType.FamilyName, stairType.Name);
                    SetSweetsPropsOnSystemFamily(doc, stairType, BuiltInCategory.OST_Stairs, url, imageurl, mName, pName,
                        cost, code, downloadImage);
                }

            }
            // CHecking Railings
            if (element is Railing)
            {
                var elem = element as Railing;
                var id = elem.GetTypeId();
                // Railing types, and cable tray types below, are looked up through the element's
                // own Document rather than the doc argument.
                var rType = elem.Document.GetElement(id) as RailingType;
                if (rType != null)
                {
                    _familyType = string.Format("{0}_{1}", rType.FamilyName, rType.Name);
                    SetSweetsPropsOnSystemFamily(doc, rType, BuiltInCategory.OST_StairsRailing, url, imageurl, mName,
                        pName, cost, code, downloadImage);
                }


            }

            // Checking Cable Tray
            if (element is CableTray)
            {
                var elem = element as CableTray;
                var id = elem.GetTypeId();
                var cType = elem.Document.GetElement(id) as CableTrayType;
                if (cType != null)
                {
                    _familyType = string.Format("{0}_{1}", cType.FamilyName, cType.Name);
                    SetSweetsPropsOnSystemFamily(doc, cType, BuiltInCategory.OST_CableTray, url, imageurl, mName,
                        pName, cost, code, downloadImage);
                }
            }
        }

        /// <summary>
        /// To tag System families like  wall , floor , ceiling etc 
        /// </summary>
        /// <param name="doc"> Current document</param>
        /// <param name="element">element</param>
        /// <param name="builtInCategory">Built in category for the element</param>
        /// <param name="url">Sweets Url</param>
        /// <param name="imageurl"> Image Url</param>
        /// <param name="mName"> Manufacturer Name</param>
        /// <param name="pName">Model Name</param>
        /// <param name="cost">Product Cost</param>
        /// <param name="code">Assembly Code</param>
        /// <param name="downloadImage">Whether Image need to be downloaded</param>
        private void SetSweetsPropsOnSystemFamily(Document doc, Element element, BuiltInCategory builtInCategory, string url, string imageurl, string mName, string pName, string cost, string code, bool downloadImage = true)
        {                    

                // Binds the tag parameters to the category when the type lacks them, then writes
                // the values. Only when a URL value is present afterwards does it download the
                // image and point the type's image parameter at it. Parameters are bound as type
                // parameters (inst false), so one value is shared by all elements of the type.
                // Errors from any step are shown in a dialog and not rethrown, so TagElements
                // still refreshes the view model.
                try
                {
                    // if element doesnt have url params then add them
                    if (!element.HasSweetUrlParam())
                    {
                        RawCreateProjectParameter(doc, builtInCategory,false);                         
                    }
                    SetPropsOnSystemFamily(doc, element, url, imageurl, mName, pName, cost, code);
                    if (element.HasSweetUrlValue())
                    {
                        // DownloadImageFileForElement names the image after the project file and
                        // _familyType and saves it beside the project. A false return skips the
                        // type image update.
                        if (downloadImage && DownloadImageFileForElement(doc.PathName))
                        {
                            UpdateTypeImagePropInSystemFamily(doc, element);
                        }
                    }
                }
              
                catch (Exception ex)
                {
                    TaskDialog.Show("Sweets App - Error in tagging system family element", ex.Message);
                }

        }

        /// <summary>
        /// To write data onto System families like wall , floor , ceiling
        ///  We cannot set values by using Family Manager , since these are Non editable families
        ///  We need to set values on the corresponding id 
        /// </summary>
        /// <param name="doc"> Current document</param>
        /// <param name="element"> System family element whose data need to be updated</param>
        /// <param name="url"> Url</param>
        /// <param name="imageurl"> Image Url</param>
        /// <param name="mName"> Manufacturer name</param>
        /// <param name="pName">Model Number</param>
        /// <param name="cost">Product Cost</param>
        /// <param name="code">Assembly code</param>
        private void SetPropsOnSystemFamily(Document doc, Element element, string url, string imageurl, string mName, string pName, string cost, string code)
        {
            // Writes all six tag values in one transaction. A parameter missing on the element is
            // skipped without error. Cost is written as text here. Any failure rolls back every
            // value and rethrows to the caller, which shows the message.
            if (doc == null || element == null) return;

            using (Transaction tx = new Transaction(doc, "AddCustomPropsToElement"))
            {
                tx.Start();
                try
                {
                    Parameter param = element.GetParameter(AlviRo.ProductUrl);
                    if (param != null)
                    {
                        param.Set(url);
                    }
                    param = element.GetParameter(AlviRo.ProductImageUrl);
                    if (param != null)
                    {
                        param.Set(imageurl);
                    }
                    param = element.GetParameter(AlviRo.ProductManufacturer);
                    if (param != null)
                    {
                        param.Set(mName);
                    }
                    param = element.GetParameter(AlviRo.ProductModel);
                    if (param != null)
                    {
                        param.Set(pName);
                    }
                    param = element.GetParameter(AlviRo.ProductCost);
                    if (param != null)
                    {
                        param.Set(cost);
                    }
                    param = element.GetParameter(AlviRo.ProductAssemblyCode);
                    if (param != null)
                    {
                        param.Set(code);
                    }
                    tx.Commit();

                    // The view model is told of the new values only after the commit has
                    // succeeded.
                    if (_viewModelObject != null)
                    {
                        _viewModelObject.UpdateSelectedTaggingItem(url, mName,pName);
                    }
                }

                catch (Exception )
                {
                    tx.RollBack();
                    throw;
                }
            }
        }
                
        /// <summary>
        /// Stores the downloaded image as an ImageType and assigns it to the element's type-image
        /// parameter. When the parameter already refers to an image element, that element is
        /// reloaded from the new file instead of a new one being created. Nothing happens when the
        /// file is missing or the parameter is absent or read-only.
        /// </summary>
        private void UpdateTypeImagePropInSystemFamily(Document doc, Element element)
        {

            if (doc == null || element == null) return;

            // the image file must be existing 
            if (!File.Exists(_imageFullPath)) return;



            using (Transaction tx = new Transaction(doc, "UpdateTypeImage"))
            {
                tx.Start();
                try
                {
                    Parameter param = element.GetParameter(AlviRo.TypeImage);
                    if (param != null && !param.IsReadOnly)
                    {
                        // An unset image parameter holds an invalid id. GetElement then returns
                        // null, so a new ImageType is created from the file.
                        var elementId = param.AsElementId();
                        var iType = doc.GetElement(elementId) as ImageType;
                        if (iType != null)
                        {
                            iType.ReloadFrom(_imageFullPath);
                        }
                        else
                        {
                            iType = ImageType.Create(doc, _imageFullPath);
                        }

                        if (iType != null)
                        {
                            param.Set(iType.Id);
                        }
                    }
                    tx.Commit();
                }
                catch (Exception)
                {
                    tx.RollBack();
                    throw;
                }
            }
        }


        /// <summary>
        /// Set Parameter value for Family DOC's Family instance and Family Symbol
        /// </summary>
        /// <param name="doc">current document object</param>
        /// <param name="element">Element to be updated</param>
        /// <param name="url">Sweets Product URL</param>
        /// <param name="imageurl">Sweets Image URL</param> 
        /// <param name="mName">Manufacturer Name</param> 
        /// <param name="pName">Model Number</param> 
        /// <param name="cost">Product Cost</param> 
        /// <param name="code">Sweets Assembly Code Number</param> 
        private void SetSweetsPropsOnFamilyInstance(Document doc, Element element, string url, string imageurl, string mName, string pName, string cost, string code, bool downloadImage = true, bool deletePropFeilds = false)
        {
            // Elements that are not FamilyInstance do nothing, and neither do instances with an
            // empty category name or no symbol. Otherwise the instance's name becomes _familyType
            // and its symbol is tagged.
            var famInst = element as FamilyInstance;  
            if (famInst == null) return;
            _familyType = famInst.Name;
            if (string.IsNullOrEmpty(famInst.Category.Name) || famInst.Symbol == null) return;
            SetSweetsPropsOnFamilySymbol(doc, famInst.Symbol, url, imageurl, mName, pName, cost, code, downloadImage, deletePropFeilds);
        }

        /// <summary>
        /// Opens the symbol's family as a family document and adds the URL parameters if needed. It
        /// selects or creates the type named by _familyType and writes or removes the tag values.
        /// It then saves the family file, loads it back into the project and closes it. The type
        /// image is written afterwards in a second edit, but only if the save succeeded and an
        /// image was downloaded. An empty _familyType or a null symbol returns at once.
        /// </summary>
        private void SetSweetsPropsOnFamilySymbol(Document doc, FamilySymbol famSymbol, string url, string imageurl, string mName, string pName, string cost, string code, bool downloadImage = true, bool deletePropFeilds = false)
        {
            if (famSymbol == null || string.IsNullOrEmpty(_familyType)) return;
            Transaction tx = null;
            // The Revit main window handle is captured up front, so a status-bar message can be
            // posted after the work finishes.
            var revitWindow = Process.GetCurrentProcess().MainWindowHandle;
            try
            {
                var family = famSymbol.Family;
                //  EditFamily method will activate the family editor document
                //   and return the Document object associated with that document.
                var familyDoc = doc.EditFamily(family);

                // All parameter reads and writes below go through this family document's
                // FamilyManager, not through the project document.
                var familyManager = familyDoc.FamilyManager;
                if (!deletePropFeilds)
                {
                    // Only the URL parameter's presence is checked. When it is absent, the URL and
                    // image URL family parameters are added together as URL-type type parameters
                    // (false) in the Data group. The other four values are written only if the
                    // family already defines parameters with those names.
                    FamilyParameter url1 = familyManager.GetParameters().FirstOrDefault(p => p.Definition.Name == AlviRo.ProductUrl);
                    if (url1 == null)
                    {
                        using (Transaction tr = new Transaction(familyDoc, "AddFamilyParam"))
                        {
                            try
                            {
                                tr.Start();
                                url1 = familyManager.AddParameter(AlviRo.ProductUrl, BuiltInParameterGroup.PG_DATA, ParameterType.URL, false);
                                var url2 = familyManager.AddParameter(AlviRo.ProductImageUrl, BuiltInParameterGroup.PG_DATA, ParameterType.URL, false);
                                tr.Commit();
                            }
                            catch (Exception e)
                            {
                                Autodesk.Revit.UI.TaskDialog.Show("Sweets App", "Not able to set data on family :" + e.Message);
                                tr.RollBack();
                                throw;
                            }
                        }
                    }
                }
                // The edit transaction is disposed in finally. Disposing a started transaction
                // that was never committed rolls back its changes, so an exception before Commit
                // leaves the family unchanged.
                Transaction t = new Transaction(familyDoc, "EditFamilyParam");
                try
                {
                    t.Start();
                    var existingTypes = familyManager.Types.Cast<FamilyType>();
                    // FamilyManager values apply to its current type, so the type named
                    // _familyType is made current. When no type matches, NewType creates one with
                    // that name, and that new type receives the values.
                    var rootVolumeFamilyType = existingTypes.FirstOrDefault(ftype => ftype.Name == _familyType);

                    if (rootVolumeFamilyType != null)
                    {
                        familyManager.CurrentType = rootVolumeFamilyType;
                    }
                    else
                    {
                        familyManager.NewType(_familyType);
                    }

                    var url1 = familyManager.GetParameters().FirstOrDefault(p => p.Definition.Name == AlviRo.ProductUrl);
                    if (url1 != null)
                    {
                        // With deletePropFeilds set, the URL and image URL parameters are removed
                        // from the family. The other four values are still written with whatever
                        // was passed in.
                        if (deletePropFeilds)
                        {
                            familyManager.RemoveParameter(url1);
                        }
                        else
                        {
                            familyManager.Set(url1, url);
                        }

                    }
                    var img = familyManager.GetParameters().FirstOrDefault(p => p.Definition.Name == AlviRo.ProductImageUrl);
                    if (img != null)
                    {
                        if (deletePropFeilds)
                        {
                            familyManager.RemoveParameter(img);
                        }
                        else
                        {
                            familyManager.Set(img, imageurl);
                        }
                    }
                    var model = familyManager.GetParameters().FirstOrDefault(p => p.Definition.Name == AlviRo.ProductModel);
                    // Parameters driven by a formula are left as the formula computes them; only
                    // plain parameters receive the new value.
                    if (model != null && !model.IsDeterminedByFormula)
                    {
                        familyManager.Set(model, pName);
                    }
                    var mfgName = familyManager.GetParameters().FirstOrDefault(p => p.Definition.Name == AlviRo.ProductManufacturer);
                    if (mfgName != null && !mfgName.IsDeterminedByFormula)
                    {
                        familyManager.Set(mfgName, mName);
                    }
                    var costParam = familyManager.GetParameters().FirstOrDefault(p => p.Definition.Name == AlviRo.ProductCost);
                    if (costParam != null && !costParam.IsDeterminedByFormula)
                    {
                        // Cost is stored as a number; for example, '250' gives 250.0, while an
                        // empty or unparsable string such as 'n/a' gives 0. TryParse uses the
                        // current culture's number format.
                        double dCost = 0;
                        if (!string.IsNullOrEmpty(cost))
                        {
                            dCost = double.TryParse(cost, out dCost) ? dCost : 0;
                        }
                        familyManager.Set(costParam, dCost);
                    }
                    var code1 = familyManager.GetParameters().FirstOrDefault(p => p.Definition.Name == AlviRo.ProductAssemblyCode);
                    if (code1 != null && !code1.IsDeterminedByFormula)
                    {
                        familyManager.Set(code1, code);
                    }



                    // Remove Type Image if data fields are empty 
                    if (string.IsNullOrEmpty(url) && string.IsNullOrEmpty(imageurl) && string.IsNullOrEmpty(mName) && string.IsNullOrEmpty(pName) && string.IsNullOrEmpty(cost) && string.IsNullOrEmpty(code))
                    {
                        var libTypeImage = familyManager.GetParameters().FirstOrDefault(p => p.Definition.Name == AlviRo.TypeImage);
                        if (libTypeImage != null)
                        {
                            familyManager.Set(libTypeImage, ElementId.InvalidElementId);
                        }

                    }


                    t.Commit();

                }
                finally
                {
                    if (t != null)
                    {
                        t.Dispose();
                    }
                }

                // The view model is updated before the family is saved, so it shows the new values
                // even if the save dialog is cancelled.
                if (_viewModelObject != null)
                {
                    _viewModelObject.UpdateSelectedTaggingItem(url, mName, pName);
                }

                // The family's category name becomes the default folder name when the family
                // document has no path. LoadFamily then pushes the edited family back into the
                // project with a FamilyOption created from true, and the family document is closed
                // without saving again.
                _familyDocSavedSuccess = SaveFamilyDocument(familyDoc, famSymbol.Category.Name, false);
                familyDoc.LoadFamily(doc, new FamilyOption(true));
                familyDoc.Close(false);
                if (_familyDocSavedSuccess)
                {
                    // The image is saved beside the family file and named after it. It is then
                    // written into the family type in a second edit of the family.
                    if (downloadImage && DownloadImageFileForElement(_familyDocFullPath))
                    {
                        UpdateTypeImagePropertyInFamilyDoc(famSymbol);
                    }
                }
                UiHelper.SetStatusText(revitWindow, "TAGit data has been added to selected family instance ");

            }
            catch (Exception)
            {
                if (tx != null)
                {
                    tx.RollBack();
                }
                throw;
            }

        }
        /// <summary>
        /// Opens the symbol's family again, sets the type image of the type named _familyType to an
        /// ImageType built from _imageFullPath, saves over _familyDocFullPath, reloads the family
        /// into the project and closes it. Both the image and the saved family file must exist.
        /// Errors show a dialog and are not rethrown.
        /// </summary>
        private void UpdateTypeImagePropertyInFamilyDoc(FamilySymbol famSymbol)
        {
            if (famSymbol == null) return;
            try
            {
                // the image file must be existing , otherwise there is no need to move ahead 
                // the family doc must also be existing 
                if (!File.Exists(_imageFullPath)) return;
                if (!File.Exists(_familyDocFullPath)) return;
                var projectDoc = _mUiDoc.Document;
                var family = famSymbol.Family;
                var familyDoc = projectDoc.EditFamily(family);
                if (familyDoc != null)
                {
                    var familyManager = familyDoc.FamilyManager;
                    using (Transaction t = new Transaction(familyDoc, "UpdateTypeImage"))
                    {
                        t.Start();
                        var existingTypes = familyManager.Types.Cast<FamilyType>();
                        var rootVolumeFamilyType = existingTypes.FirstOrDefault(ftype => ftype.Name == _familyType);

                        if (rootVolumeFamilyType != null)
                        {
                            familyManager.CurrentType = rootVolumeFamilyType;
                        }
                        else
                        {
                            familyManager.NewType(_familyType);
                        }

                        // The type image parameter is found by the name in AlviRo.TypeImage. The
                        // current type's stored id decides whether the existing image element is
                        // reloaded or a new ImageType is created.
                        var url = familyManager.GetParameters().FirstOrDefault(p => p.Definition.Name == AlviRo.TypeImage);
                        var id = familyManager.CurrentType.AsElementId(url);
                        var iType = familyDoc.GetElement(id) as ImageType;
                        if (iType != null)
                        {
                            iType.ReloadFrom(_imageFullPath);
                        }
                        else
                        {
                            iType = ImageType.Create(familyDoc, _imageFullPath);
                        }

                        if (iType != null)
                        {
                            familyManager.Set(url, iType.Id);
                        }
                        t.Commit();
                    }
                    // Overwriting is allowed because SaveFamilyDocument wrote the file at this
                    // same path just before.
                    var saveOption = new SaveAsOptions() { OverwriteExistingFile = true };
                    familyDoc.SaveAs(_familyDocFullPath, saveOption);
                    familyDoc.LoadFamily(projectDoc, new FamilyOption(true));
                    familyDoc.Close(false);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Sweets App - Error in adding image file info to the family document file",
                    ex.Message);
            }

        }
        /// <summary>
        /// Same steps as the FamilySymbol overload, but the family is reached through a
        /// FamilyInstance's symbol. Any other element returns without change.
        /// </summary>
        private void UpdateTypeImagePropertyInFamilyDoc(Element famInst)
        {
            if (famInst == null) return;
            try
            {
                // the image file must be existing , otherwise there is no need to move ahead 
                // the family doc must also be existing 
                if (!File.Exists(_imageFullPath)) return;
                if (!File.Exists(_familyDocFullPath)) return;

                var fs= famInst as FamilyInstance;

                if (fs == null) return;
                var projectDoc = _mUiDoc.Document;
                var family = fs.Symbol.Family;
                var familyDoc = projectDoc.EditFamily(family);
                if (familyDoc != null)
                {
                    var familyManager = familyDoc.FamilyManager;
                    using (Transaction t = new Transaction(familyDoc, "UpdateTypeImage"))
                    {
                        t.Start();
                        var existingTypes = familyManager.Types.Cast<FamilyType>();
                        var rootVolumeFamilyType = existingTypes.FirstOrDefault(ftype => ftype.Name == _familyType);

                        if (rootVolumeFamilyType != null)
                        {
                            familyManager.CurrentType = rootVolumeFamilyType;
                        }
                        else
                        {
                            familyManager.NewType(_familyType);
                        }

                        var url = familyManager.GetParameters().FirstOrDefault(p => p.Definition.Name == AlviRo.TypeImage);
                        var id = familyManager.CurrentType.AsElementId(url);
                        var iType = familyDoc.GetElement(id) as ImageType;
                        if (iType != null)
                        {
                            iType.ReloadFrom(_imageFullPath);
                        }
                        else
                        {
                            iType = ImageType.Create(familyDoc, _imageFullPath);
                        }

                        if (iType != null)
                        {
                            familyManager.Set(url, iType.Id);
                        }
                        t.Commit();
                    }
                    var saveOption = new SaveAsOptions() { OverwriteExistingFile = true };
                    familyDoc.SaveAs(_familyDocFullPath, saveOption);
                    familyDoc.LoadFamily(projectDoc, new FamilyOption(true));
                    familyDoc.Close(false);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Sweets App - Error in adding image file info to the family document file",
                    ex.Message);
            }

        }

        /// <summary>
        /// Write a command to save family document and return true or false 
        /// </summary>
        /// <param name="familyDoc"></param>
        /// <param name="familyName"></param>
        /// <param name="overWriteWithoutAsking"></param>
        /// <returns></returns>
        private bool SaveFamilyDocument(Document familyDoc, string familyName, bool overWriteWithoutAsking)
        {
            // Chooses where the family file goes and saves it. It returns false when the user
            // cancels the dialog or when saving throws; a failure also shows a message. The chosen
            // path is stored in _familyDocFullPath for the image download and the later re-save.
            var familyDocSaved = true;
            try
            {
                // A family document opened from a file has a path. When the path is empty, a
                // default is built from the project folder, a sub-folder from
                // CreateDefaultFamilyDocFolder named after familyName, and the document title.
                var fullPath = familyDoc.PathName;
                if (!String.IsNullOrEmpty(fullPath))
                {
                    _familyDocFullPath = fullPath;
                }
                else
                {
                    // with the current version could not find the method to get family doc path
                    var folderPath = _projectFileFolder.CreateDefaultFamilyDocFolder(familyName);
                    _familyDocFullPath = Path.Combine(folderPath, familyDoc.Title);
                }

                if (!overWriteWithoutAsking)
                {
                    // Unless told to overwrite, the user picks the path when the project folder is
                    // read-only, no path exists, the file is read-only, or a file with that name
                    // already exists. Since the first save creates the file, tagging the same
                    // family a second time always shows the dialog.
                    if (!_hasWriteAccessToDir || String.IsNullOrEmpty(_familyDocFullPath) || IsFileReadOnly(_familyDocFullPath) || File.Exists(_familyDocFullPath))
                    {
                        var sfd = new System.Windows.Forms.SaveFileDialog
                        {
                            InitialDirectory = Path.GetDirectoryName(_familyDocFullPath),
                            FileName = familyDoc.Title,
                            Title = "Save Family doc",
                            DefaultExt = "rfa",
                            AddExtension = true,
                            Filter = "Family File (*.rfa)|*.rfa|All Files(*.*)|*.*"
                        };

                        if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            _familyDocFullPath = sfd.FileName;
                            var saveOption = new SaveAsOptions() { OverwriteExistingFile = true };
                            familyDoc.SaveAs(_familyDocFullPath, saveOption);
                        }
                        else
                            familyDocSaved = false;
                        // This branch returns here, whether saved or cancelled, and never reaches
                        // the save below.
                        return familyDocSaved;
                    }
                }
                // Reached only when overwriting without asking, or when the default path is
                // writable and no file exists there yet.
                var saveOption1 = new SaveAsOptions() { OverwriteExistingFile = true };
                familyDoc.SaveAs(_familyDocFullPath, saveOption1);

            }
            catch (Exception ex)
            {
                familyDocSaved = false;
                TaskDialog.Show("Sweets App - Error in saving family document file", ex.Message);
            }

            return familyDocSaved;
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks that the combined path starts with the
        /// base folder plus one separator, ignoring case. The trailing separator stops a sibling
        /// such as 'C:\Dl2' passing for base 'C:\Dl'. For example, base 'C:\Dl' with entry
        /// '..\x.rfa' resolves to 'C:\x.rfa', which fails. An absolute entry makes Combine return
        /// it unchanged, so it passes only if it lies inside the base.
        /// </summary>
        private static bool IsPathInsideFolder(string baseFolder, string relativePath)
        {
            var basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(baseFolder, relativePath));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Treats an empty path as read-only and a path with no file as writable. Only an existing
        /// file's ReadOnly attribute is checked.
        /// </summary>
        private bool IsFileReadOnly(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
                return true;

            if (File.Exists(fullPath))
            {
                var attr = File.GetAttributes(fullPath);
                return ((attr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
            }
            return false;
        }

        /// <summary>
        /// To tag rooms  
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="element"></param>
        /// <param name="builtInCategory"></param>
        /// <param name="url"></param>
        /// <param name="imageurl"></param>
        /// <param name="mName"></param>
        /// <param name="pName"></param>
        /// <param name="cost"></param>
        /// <param name="code"></param>
        /// <param name="downloadImage"></param>
        private void SetSweetsPropsOnRoom(Document doc, Element element, BuiltInCategory builtInCategory, string url, string imageurl, string mName, string pName, string cost, string code, bool downloadImage = true, bool deletePropFeilds = false)
        {

            // Binds the tag parameters as instance parameters (true) on the given category, so
            // each room carries its own values, and then writes them. Binding is skipped when
            // removing fields. Errors are shown in a dialog and not rethrown, so the caller still
            // refreshes the view model.
            try
            {
                if (!element.HasSweetUrlParam() && !deletePropFeilds)
                {
                    RawCreateProjectParameter(doc, builtInCategory, true);
                }

                SetPropsOnRoomElement(doc, element, url, imageurl, mName, pName, cost, code, deletePropFeilds);
                if (element.HasSweetUrlValue())
                {
                    // The call from SetSweetsParamsOnFamily passes false for downloadImage, so
                    // from there no image is fetched.
                    if (downloadImage && DownloadImageFileForElement(doc.PathName))
                    {
                        UpdateTypeImagePropInSystemFamily(doc, element);
                    }
                }
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Sweets App - Error in tagging system family element", ex.Message);
            }
           
        }

        /// <summary>
        /// Works like SetPropsOnSystemFamily, but with deletePropFeilds the URL and image URL
        /// bindings are removed from the document instead of being set. Removing a binding takes
        /// the parameter off every element of the bound categories, not just this one. The other
        /// four values are still written.
        /// </summary>
        private void SetPropsOnRoomElement(Document doc, Element element, string url, string imageurl, string mName, string pName, string cost, string code, bool deletePropFeilds = false)
        {
            if (doc == null || element == null) return;

            using (Transaction tx = new Transaction(doc, "AddCustomPropsToElement"))
            {
                tx.Start();
                try
                {
                    Parameter param = element.GetParameter(AlviRo.ProductUrl);
                    if (param != null)
                    {
                        if (deletePropFeilds)
                        {
                            doc.ParameterBindings.Remove(param.Definition);
                        }
                        else
                        {
                            param.Set(url);
                        }
                    }
                    param = element.GetParameter(AlviRo.ProductImageUrl);
                    if (param != null)
                    {
                        if (deletePropFeilds)
                        {
                            doc.ParameterBindings.Remove(param.Definition);
                        }
                        else
                        {
                            param.Set(imageurl);
                        }
                    }
                    param = element.GetParameter(AlviRo.ProductManufacturer);
                    if (param != null)
                    {
                        param.Set(mName);
                    }
                    param = element.GetParameter(AlviRo.ProductModel);
                    if (param != null)
                    {
                        param.Set(pName);
                    }
                    param = element.GetParameter(AlviRo.ProductCost);
                    if (param != null)
                    {
                        param.Set(cost);
                    }
                    param = element.GetParameter(AlviRo.ProductAssemblyCode);
                    if (param != null)
                    {
                        param.Set(code);
                    }
                    tx.Commit();

                    if (_viewModelObject != null)
                    {
                        _viewModelObject.UpdateSelectedTaggingItem(url, mName,pName);
                    }
                }

                catch (Exception)
                {
                    tx.RollBack();
                    throw;
                }
            }
        }

        /// <summary>
        /// Method for tagging Materials
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="url"></param>
        /// <param name="imageurl"></param>
        /// <param name="mName"></param>
        /// <param name="pName"></param>
        /// <param name="cost"></param>
        /// <param name="code"></param>
        /// <param name="famInst"></param>
        /// <param name="deletePropFeilds"></param>
        private void SetSweetsTagToMaterials(Document doc, string url, string imageurl, string mName, string pName, string cost, string code, Element famInst, bool deletePropFeilds = false)
        {
            // Finds the materials on the element whose name equals the view model's selected item
            // name and tags each one. Paint materials come from
            // GetMaterialsAsPaintIdsFromAllElements, and all others from GetMaterialIds. For
            // walls, sweep and reveal materials of the wall type are searched as well. This needs
            // _viewModelObject set, which TagElements checks before calling.
            if (famInst == null) return;
            ICollection<ElementId> mIds;
            if (_viewModelObject.SelectedTaggingItem.IsPaintMaterial)
            {
                mIds = famInst.GetMaterialsAsPaintIdsFromAllElements();
            }
            else
            {
                mIds = famInst.GetMaterialIds();
            }

            if (mIds == null) return;

            foreach (ElementId ids in mIds)
            {
                var m = doc.GetElement(ids) as Material;
                // Matching is an exact, case-sensitive comparison of material names.
                if (m != null && m.Name == _viewModelObject.SelectedTaggingItem.Name)
                {
                    SetSweetsTagToMaterial(doc, url, imageurl, mName, pName, cost, code, m, deletePropFeilds);
                }
            }

            var wall = famInst as Wall;
            if (wall == null) return;
            SetSweetsTagToWallSweepsMaterials(wall, url, imageurl, mName, pName, cost, code, deletePropFeilds);
        }

        /// <summary>
        /// Collects sweep and reveal info from the wall type's compound structure, maps each entry
        /// to its material and drops missing ones. Those whose name equals the selected item are
        /// tagged. A wall type without a compound structure returns without change.
        /// </summary>
        private void SetSweetsTagToWallSweepsMaterials(Wall wall, string url, string imageurl, string mName, string pName, string cost, string code, bool deletePropFeilds = false)
        {
            if (wall == null) return;
            var doc = wall.Document;
            var compoundStructure = wall.WallType.GetCompoundStructure();
            if (compoundStructure == null) return;
            var wallSweepInfo = wall.WallType.GetCompoundStructure().GetWallSweepsInfo(WallSweepType.Sweep);
            var wallsReveals = wall.WallType.GetCompoundStructure().GetWallSweepsInfo(WallSweepType.Reveal);
            foreach (var wr in wallsReveals)
            {
                // Reveals are appended to the sweep list, so both kinds are searched in one pass.
                wallSweepInfo.Add(wr);
            }
            // The query is lazy, so materials are fetched as the loop runs. A material used by
            // several sweeps appears once per use and is tagged that many times.
            var mElements = wallSweepInfo.Select(wsInfo => doc.GetElement(wsInfo.MaterialId))
                .Where(mat => mat != null);
            var mat1 = mElements.Where(mat => mat.Name == _viewModelObject.SelectedTaggingItem.Name);
            foreach (Material m in mat1)
            {
                SetSweetsTagToMaterial(doc, url, imageurl, mName, pName, cost, code, m, deletePropFeilds);
            }
        }

        /// <summary>
        /// Tags one material. When the URL parameter is missing and fields are not being removed,
        /// material parameters are first bound as instance bindings on the Materials category.
        /// Values are then written in their own transaction, looking only in the Data group. For
        /// materials RawCreateProjectParameter binds only the two URL parameters, so the other four
        /// are written only if they already exist.
        /// </summary>
        public void SetSweetsTagToMaterial(Document doc, string url, string imageurl, string mName, string pName, string cost, string code, Material mat, bool deletePropFeilds = false)
        {
            if (!mat.HasSweetUrlParam() && !deletePropFeilds)
            {
                RawCreateProjectParameter(doc, BuiltInCategory.OST_Materials, true);
            }

            using (Transaction tx = new Transaction(doc, "trMaterial"))
            {
                tx.Start();
                try
                {
                    Parameter param = mat.GetParameter(BuiltInParameterGroup.PG_DATA, AlviRo.ProductUrl);
                    if (param != null)
                    {
                        if (deletePropFeilds)
                        {
                            doc.ParameterBindings.Remove(param.Definition);
                        }
                        else
                        {
                            param.Set(url);
                        }
                    }
                    param = mat.GetParameter(BuiltInParameterGroup.PG_DATA, AlviRo.ProductImageUrl);
                    if (param != null)
                    {
                        if (deletePropFeilds)
                        {
                            doc.ParameterBindings.Remove(param.Definition);
                        }
                        else
                        {
                            param.Set(imageurl);
                        }
                    }


                    // Manufacturer and model can match several Data-group parameters with that
                    // name, and every match is set.
                    var paramCol = mat.GetParameters(BuiltInParameterGroup.PG_DATA, AlviRo.ProductManufacturer);
                    foreach (var item in paramCol)
                    {
                        item.Set(mName);
                    }
                    paramCol = mat.GetParameters(BuiltInParameterGroup.PG_DATA, AlviRo.ProductModel);
                    foreach (var item in paramCol)
                    {
                        item.Set(pName);
                    }


                    param = mat.GetParameter(BuiltInParameterGroup.PG_DATA, AlviRo.ProductCost);
                    if (param != null)
                    {
                        param.Set(cost);
                    }
                    param = mat.GetParameter(BuiltInParameterGroup.PG_DATA, AlviRo.ProductAssemblyCode);
                    if (param != null)
                    {
                        param.Set(code);
                    }
                    tx.Commit();

                    if (_viewModelObject != null)
                    {
                        _viewModelObject.UpdateSelectedTaggingItem(url, mName,pName);
                    }

                }

                catch (Exception)
                {
                    tx.RollBack();
                    throw;
                }
            }
        }



        #endregion

        #region Miscellaneous  

        /// <summary>
        /// Builds an image path beside fileFullPath from that file's name and _familyType,
        /// downloads _imageUrlForDownload there, and records the path in _imageFullPath. It returns
        /// false when the type or URL is empty, when the user cancels, or when the download fails;
        /// a failure also shows a message.
        /// </summary>
        private bool DownloadImageFileForElement(string fileFullPath)
        {
            if (!String.IsNullOrEmpty(_familyType) && !String.IsNullOrEmpty(_imageUrlForDownload))
            {
                try
                {
                    // For example, project 'Office.rvt' with type 'Basic Wall_Exterior' and a URL
                    // ending in '.png' gives 'Office_Basic Wall_Exterior.png' in the project
                    // folder.
                    var imgFileName = CreateImageFileName(Path.GetFileNameWithoutExtension(fileFullPath), _familyType);
                    _imageFullPath = Path.Combine(Path.GetDirectoryName(fileFullPath), imgFileName);
                    if (string.IsNullOrEmpty(_imageFullPath)) return false;
                    var client = new System.Net.WebClient();
                    // An existing or read-only file makes the user choose the save path, so
                    // tagging the same type again always prompts. Cancelling returns false and the
                    // type image is left unchanged.
                    if (IsFileReadOnly(_imageFullPath) || File.Exists(_imageFullPath))
                    {
                        var sfd = new System.Windows.Forms.SaveFileDialog
                        {
                            InitialDirectory = Path.GetDirectoryName(_imageFullPath),
                            FileName = Path.GetFileName(_imageFullPath),
                            Title = "Save Image file",
                            Filter = "All Files(*.*)|*.*",
                        };

                        if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            _imageFullPath = sfd.FileName;
                            client.DownloadFile(_imageUrlForDownload, _imageFullPath);
                            return true;
                        }
                        else
                            return false;
                    }
                    client.DownloadFile(_imageUrlForDownload, _imageFullPath);
                    return true;
                }
                catch (Exception ex)
                {
                    TaskDialog.Show("Sweets App - Error in saving an Image file", ex.Message);
                }
            }
            return false;
        }

       
        /// <summary>
        /// Joins the base name and the type with '_' and keeps the URL's extension. A URL without
        /// one yields a name with no extension. Either empty input gives an empty result, which the
        /// caller treats as failure.
        /// </summary>
        private string CreateImageFileName(string fileNameWithoutExt, string familyType)
        {
            if (string.IsNullOrEmpty(fileNameWithoutExt) || string.IsNullOrEmpty(familyType))
                return string.Empty;
            // Trying to maintain image extension based on the URL 
            var imgExtension = Path.GetExtension(_imageUrlForDownload);
            var s = string.Format("{0}_{1}{2}", fileNameWithoutExt, familyType, imgExtension);
            return RemoveInvalidCharFromFileName(s);
        }

        /// <summary>
        /// Removes every character from Path.GetInvalidFileNameChars using one regex character
        /// class. Regex.Escape makes characters such as '\' and '|' literal inside the brackets.
        /// For example, 'A/B:C.png' becomes 'ABC.png'.
        /// </summary>
        public static string RemoveInvalidCharFromFileName(string fileName)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            var invalidReStr = new string(invalidChars);
            var regexSearch = string.Format("[{0}]", System.Text.RegularExpressions.Regex.Escape(invalidReStr));
            var fileName1 = System.Text.RegularExpressions.Regex.Replace(fileName, regexSearch, "");
            return fileName1;
        }

        /// <summary>
        /// Creates six text definitions in a temporary shared parameter file, restores the user's
        /// shared file setting, then binds the definitions to the given category inside one
        /// transaction. inst true binds per instance, false per type. For materials only the URL
        /// and image URL definitions are bound. A failure restores the setting, rolls back and
        /// shows a message instead of throwing.
        /// </summary>
        public static void RawCreateProjectParameter(Document document, BuiltInCategory bic, bool inst)
        {
            var tx = new Transaction(document, "AddCustomProps");
            tx.Start();
            // Remembered so the user's shared parameter file setting can be put back once the
            // temporary file has been used.
            string origFn = document.Application.SharedParametersFilename;
            try
            {
                var category = document.Settings.Categories.get_Item(bic);

                var app = document.Application;
                var docApp = app.Create;

                CategorySet categorySet = docApp.NewCategorySet();

                categorySet.Insert(category);
                // A new empty file under a GUID name holds no groups or definitions from any
                // earlier run. Each definition gets its own group, named after it.
                string tempFn = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");

                // File.Create returns an open stream. Disposing it at once leaves an empty file
                // that Revit can then open as the shared parameter file.
                using (File.Create(tempFn)) { }

                app.SharedParametersFilename = tempFn;
                var defOption1 = new ExternalDefinitionCreationOptions(AlviRo.ProductUrl, ParameterType.Text);
                var def1 = app.OpenSharedParameterFile().Groups.Create(AlviRo.ProductUrl).Definitions.Create(defOption1) as ExternalDefinition;

                var defOption2 = new ExternalDefinitionCreationOptions(AlviRo.ProductImageUrl, ParameterType.Text);
                var def2 = app.OpenSharedParameterFile().Groups.Create(AlviRo.ProductImageUrl).Definitions.Create(defOption2) as ExternalDefinition;

                var defOption3 = new ExternalDefinitionCreationOptions(AlviRo.ProductManufacturer, ParameterType.Text);
                var def3 = app.OpenSharedParameterFile().Groups.Create(AlviRo.ProductManufacturer).Definitions.Create(defOption3) as ExternalDefinition;

                var defOption4 = new ExternalDefinitionCreationOptions(AlviRo.ProductModel, ParameterType.Text);
                var def4 = app.OpenSharedParameterFile().Groups.Create(AlviRo.ProductModel).Definitions.Create(defOption4) as ExternalDefinition;

                var defOption5 = new ExternalDefinitionCreationOptions(AlviRo.ProductCost, ParameterType.Text);
                var def5 = app.OpenSharedParameterFile().Groups.Create(AlviRo.ProductCost).Definitions.Create(defOption5) as ExternalDefinition;

                var defOption6 = new ExternalDefinitionCreationOptions(AlviRo.ProductAssemblyCode, ParameterType.Text);
                var def6 = app.OpenSharedParameterFile().Groups.Create(AlviRo.ProductAssemblyCode).Definitions.Create(defOption6) as ExternalDefinition;

                app.SharedParametersFilename = origFn;
                File.Delete(tempFn);

                // A type binding is made first and is replaced by an instance binding when inst is
                // true.
                Binding binding = app.Create.NewTypeBinding(categorySet);

                if (inst)
                {
                    binding = app.Create.NewInstanceBinding(categorySet);
                }

                BindingMap map = new UIApplication(app).ActiveUIDocument.Document.ParameterBindings;
                map.Insert(def1, binding, BuiltInParameterGroup.PG_DATA);
                map.Insert(def2, binding, BuiltInParameterGroup.PG_DATA);
                // Each Insert binds one definition in the Data group; the Materials category gets
                // only the first two.
                if (bic != BuiltInCategory.OST_Materials)
                {
                    map.Insert(def3, binding, BuiltInParameterGroup.PG_DATA);
                    map.Insert(def4, binding, BuiltInParameterGroup.PG_DATA);
                    map.Insert(def5, binding, BuiltInParameterGroup.PG_DATA);
                    map.Insert(def6, binding, BuiltInParameterGroup.PG_DATA);
                }
                tx.Commit();
            }
            catch (Exception ex)
            {
                // The user's shared parameter file is restored, and the user is told.
                document.Application.SharedParametersFilename = origFn;
                tx.RollBack();
                TaskDialog.Show("Sweets App - Error in adding the Sweets parameters", ex.Message);
            }
        }

        #endregion
    }
}
