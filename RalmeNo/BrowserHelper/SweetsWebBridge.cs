/*
 * Connects a hosted web page to the open Revit model: a product click arrives as one '+'-separated
 * string, the hosting window closes, the user picks an element if none was given, and the product
 * fields are written as parameters. TagElements writes them onto materials when the view model's
 * selected item is a material. Otherwise SetSweetsParamsOnFamily writes them onto a system family
 * type, a spatial element, or a loadable family's type through its family document. Fields such as
 * _familyType, _imageUrlForDownload, _familyDocFullPath and _imageFullPath are set by earlier
 * steps and read by later ones, so the call order matters. Missing project parameters are first
 * created through a temporary shared parameter file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RalmeNo.Utilities;
using FileAttributes = System.IO.FileAttributes;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using System.Runtime.InteropServices;

namespace RalmeNo.BrowserHelper
{
    /// <summary>
    /// Marked visible to COM so its public methods can be called through COM, for example from
    /// script in a page shown by a hosted browser control.
    /// </summary>
    [ComVisible(true)]
    public class SweetsWebBridge
    {
        private const string FamiliesFolder = "Families";
        /// <summary>
        /// UI document whose Document receives every project transaction and whose Selection is
        /// used to pick an element.
        /// </summary>
        private UIDocument _mUiDoc;
        private readonly ExternalCommandData _mCommandData;
        /// <summary>
        /// Element to tag. When it is null, WebClick asks the user to pick one. A successful pick
        /// is kept, so later clicks on the same bridge reuse it without asking again.
        /// </summary>
        private Element _mSelFamInst;
        /// <summary>
        /// View hosting the web page; WebClick closes its window before any picking starts.
        /// </summary>
        private readonly BrowserView _mDlg;
        /// <summary>
        /// Image url of the latest click. DownloadImageFileForElement does nothing while it is
        /// empty, and CreateImageFileName takes the image file extension from it.
        /// </summary>
        private string _imageUrlForDownload = string.Empty;
        /// <summary>
        /// Folder of the saved project file; it stays empty for a project that has never been
        /// saved. It is the base for the default family folder in SaveFamilyDocument.
        /// </summary>
        private string _projectFileFolder = string.Empty;
        /// <summary>
        /// Where the edited family document was saved. It is set by SaveFamilyDocument and read by
        /// the image download and by both family type image updates.
        /// </summary>
        private string _familyDocFullPath = string.Empty;
        /// <summary>
        /// Local path of the last downloaded image. The type image updates return early when no
        /// file exists there.
        /// </summary>
        private string _imageFullPath = string.Empty;
        /// <summary>
        /// Name of the type being tagged. For system families it is "FamilyName_TypeName", e.g.
        /// family "Basic Wall" with type "Exterior" gives "Basic Wall_Exterior"; for loadable
        /// families it is the type name alone. It selects or creates the family type and forms part
        /// of the image file name. While it is empty, symbol tagging and image download do nothing.
        /// </summary>
        private string _familyType = string.Empty;
        /// <summary>
        /// Starts true, so an unsaved project counts as writable. It becomes false only when the
        /// project folder carries the ReadOnly attribute, which makes SaveFamilyDocument ask for a
        /// location.
        /// </summary>
        private bool _hasWriteAccessToDir = true;
        /// <summary>
        /// Result of the last family save. An image is downloaded next to the family file only
        /// after a save succeeded.
        /// </summary>
        private bool _familyDocSavedSuccess = false;

        /// <summary>
        /// Optional view model. When it is set, its SelectedTaggingItem decides between the
        /// material and the family path, and it is refreshed after values are written. When it is
        /// null, the family path is taken.
        /// </summary>
        public MaterialDlg.MaterialVm ViewModelObject { get; set; }
        /// <summary>
        /// Material name passed to the view model after system family and room values are
        /// committed.
        /// </summary>
        public string SelectedMaterial { get; set; }

        /// <summary>
        /// Builds a bridge with no element, so the first WebClick asks for a pick. The document is
        /// read at once to find the project folder, so doc and its Document must be non-null.
        /// </summary>
        public SweetsWebBridge(UIDocument doc, BrowserView Dlg)
        {
            _mUiDoc = doc;
            _mDlg = Dlg;
            SetupFileDirectoryInfo();
          
        }

        /// <summary>
        /// Builds a bridge for an element already chosen, so WebClick tags it without a pick
        /// prompt.
        /// </summary>
        public SweetsWebBridge(UIDocument doc, Element familyInstant, BrowserView Dlg)
        {
            _mUiDoc = doc;
            _mSelFamInst = familyInstant;
            _mDlg = Dlg;
            SetupFileDirectoryInfo();
            
        }

        /// <summary>
        /// Records the project folder and whether it is writable. For a project whose PathName is
        /// empty, both fields keep their defaults: an empty folder and write access true.
        /// </summary>
        private void SetupFileDirectoryInfo()
        {
            if (!string.IsNullOrEmpty(_mUiDoc.Document.PathName))
            {
                var projFileInfo = new FileInfo(_mUiDoc.Document.PathName);
                _projectFileFolder = projFileInfo.DirectoryName;
                if (!string.IsNullOrEmpty(_projectFileFolder))
                {
                    var projFileDirInfo = new DirectoryInfo(_projectFileFolder);
                    // Tests the ReadOnly bit of the folder attributes. For example, a folder with
                    // ReadOnly|Directory set gives false, and Directory alone gives true.
                    _hasWriteAccessToDir = !((projFileDirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
                }
            }
        }

        /// <summary>
        /// Splits the click string on '+' and expects six fields in order: manufacturer, model,
        /// cost, url, image url and code. For example, "Maker+M1+12.5+u+i+C10" gives cost "12.5"
        /// and code "C10". Fewer than six fields throw here, outside the try below, before any
        /// state changes. Extra fields are ignored, and a '+' inside a value shifts every later
        /// field.
        /// </summary>
        public void WebClick(string productInfo)
        {
            var propertyArray = productInfo.Split('+');
            var manufacturer = propertyArray[0];
            var model = propertyArray[1];
            var cost = propertyArray[2];
            var url = propertyArray[3];
            var imageUrl = propertyArray[4];
            var code = propertyArray[5];

            // An empty image url clears the url of an earlier click, so no image is downloaded.
            _imageUrlForDownload = imageUrl;

            // Closes the hosting window with a positive dialog result first, so the pick prompt
            // and the tagging run against the model view rather than behind the browser.
            if (_mDlg != null)
            {
                var window = Window.GetWindow(_mDlg);
                if (window != null)
                {
                    window.DialogResult = true;
                    window.Close();
                }
            }
            if (_mSelFamInst == null)
            {
                // Repeats the pick until the picked element resolves and its category is known.
                // Other picks are re-asked without any message, and only cancelling the pick
                // leaves the loop early.
                while (true)
                {
                    try
                    {
                        var reference = _mUiDoc.Selection.PickObject(ObjectType.Element, 
                            "Pick Sweets known family instance to add a TAG");
                        _mSelFamInst = _mUiDoc.Document.GetElement(reference);
                        if (_mSelFamInst == null)
                            continue;
                        if (AlviRo.IsKnownCategory(_mSelFamInst.Category.Name) == false)
                            continue;
                        break;
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        // A rejected pick is not kept for a later click.
                        _mSelFamInst = null;
                        return;
                    }
                }
            }
            // Posting runs only after tagging returns without throwing. Any exception from either
            // step is shown in a dialog and stops there instead of reaching the COM caller.
            try
            {
                TagElements(_mUiDoc.Document, url, imageUrl, manufacturer, model, cost, code, _mSelFamInst);
                AlviRo.SendPostData(_mUiDoc);
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Sweets App ", ex.Message);
            }
        }
        /// <summary>
        /// Routes one set of product values either to the materials of the element or to the
        /// element or type itself, then refreshes the editor grid. deletePropFeilds is passed on to
        /// the chosen path, where it removes the url parameters instead of filling them.
        /// </summary>
        public void TagElements(Autodesk.Revit.DB.Document doc, string url,
            string imageurl, string manufactureName, string modelName, string cost, string code, 
            Element element, bool downloadImage = true, bool deletePropFeilds = false)
        {
            if (ViewModelObject != null && ViewModelObject.SelectedTaggingItem.IsMaterial)
            {
                SetSweetsTagToMaterials(_mUiDoc.Document, url, imageurl, manufactureName, modelName, cost, code, element,
                    deletePropFeilds);
            }
            else
            {
                SetSweetsParamsOnFamily(_mUiDoc.Document, url, imageurl, manufactureName, modelName, cost,
                           code, element, downloadImage, deletePropFeilds);
            }
            // The grid is refreshed after either path, including after a material path that
            // matched no material.
            if (ViewModelObject != null)
            {
                ViewModelObject.UpdateProductTagEditorGrid();
            }
        }
       
        public void sweets_enable(string product_url)
        {
            UIApplication uiApp = _mUiDoc.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            var activeDoc = uiDoc.Document;
        }

        /// <summary>
        /// Picks a tagging path by the kind of element, and the first match wins: supported system
        /// families, then spatial elements, then family types, then everything else as a family
        /// instance. Elements matched by none of these reach SetSweetsPropsOnFamilyInstance, which
        /// ignores anything that is not a FamilyInstance.
        /// </summary>
        public void SetSweetsParamsOnFamily(Autodesk.Revit.DB.Document doc,
            string url, string imageurl, string mName, string pName, string cost, 
            string code, Element element, bool downloadImage = true, bool deletePropFeilds = false)
        {
            if (AlviRo.IsSupportedSystemFamily(element))
            {
                SetSweetsPropsOnSystemFamilies(doc, element, url, imageurl, mName, pName, cost, code, downloadImage,
                    deletePropFeilds);
                return;
            }

            // Every SpatialElement is bound under the rooms category with instance parameters.
            // downloadImage is passed as false, so no image is fetched on this path whatever the
            // caller asked.
            if (element is SpatialElement)
            {
                var spatialElement = element as SpatialElement;
                SetSweetsPropsOnRoom(doc,
                    spatialElement,
                    BuiltInCategory.OST_Rooms, url, imageurl, mName, pName,
                    cost, code, false, deletePropFeilds);
                return;
            }

            if (element is FamilySymbol)
            {
                var famSymbol = element as FamilySymbol;
                // _familyType must be set before the call, because SetSweetsPropsOnFamilySymbol
                // returns at once while it is empty.
                _familyType = famSymbol.Name;
                SetSweetsPropsOnFamilySymbol(doc, famSymbol, url, imageurl, mName, pName,
                    cost, code, downloadImage, deletePropFeilds);
                return;
            }
            SetSweetsPropsOnFamilyInstance(doc, element, url, imageurl, mName, pName,
                cost, code, downloadImage, deletePropFeilds);
        }
        
        /// <summary>
        /// Tags the type of a system family element rather than the element itself, so every
        /// element of that type shares the values. Each supported kind is tested in turn with its
        /// own cast, not in an else chain. For each match, _familyType is set and the type is
        /// tagged with the category its parameters bind to.
        /// </summary>
        private void SetSweetsPropsOnSystemFamilies(Autodesk.Revit.DB.Document doc, Element element,
            string url, string imageurl, string mName, string pName, string cost, 
            string code, bool downloadImage = true, bool deletePropFeilds = false)
        {
            if (doc == null || element == null) { return; }
            // Cleared first so that an element matching none of the casts leaves it empty, which
            // later stops any image download.
            _familyType = string.Empty;
            var wall = element as Wall;
            if (wall != null)
            {
                _familyType = $"{wall.WallType.FamilyName}_{wall.WallType.Name}";
                SetSweetsPropsOnSystemFamily(doc, wall.WallType, BuiltInCategory.OST_Walls, url,
                    imageurl, mName, pName, cost, code, downloadImage);
            }
            var floor = element as Floor;
            if (floor != null)
            {
                _familyType = $"{floor.FloorType.FamilyName}_{floor.FloorType.Name}";
                SetSweetsPropsOnSystemFamily(doc, floor.FloorType, BuiltInCategory.OST_Floors, url,
                    imageurl, mName, pName, cost, code, downloadImage);
            }
            var slabEdge = element as SlabEdge;
            if (slabEdge != null)
            {
                _familyType = $"{slabEdge.SlabEdgeType.FamilyName}_{slabEdge.SlabEdgeType.Name}";
                SetSweetsPropsOnSystemFamily(doc, slabEdge.SlabEdgeType, BuiltInCategory.OST_EdgeSlab,
                    url, imageurl, mName, pName, cost, code, downloadImage);
            }
            var ceiling = element as Ceiling;
            if (ceiling != null)
            {
                // Ceilings expose no type property here, so the type is looked up by id. If that
                // element is not a CeilingType, the ceiling is left untagged.
                var id = ceiling.GetTypeId();
                var ceilingType = doc.GetElement(id) as CeilingType;
                if (ceilingType != null)
                {
                    _familyType = $"{ceilingType.FamilyName}_{ceilingType.Name}";
                    var builtInCategory = BuiltInCategory.OST_Ceilings;
                    // Ceiling types whose family name is exactly "Roof Soffit" (case-sensitive)
                    // bind their parameters to the roof soffit category instead of the ceilings
                    // category.
                    if (ceilingType.FamilyName == "Roof Soffit")
                    {
                        builtInCategory = BuiltInCategory.OST_RoofSoffit;
                    }
                    SetSweetsPropsOnSystemFamily(doc, ceilingType, builtInCategory,
                        url, imageurl, mName, pName, cost, code, downloadImage);
                }
            }
            var roofBase = element as RoofBase;
            if (roofBase != null)
            {
                _familyType = $"{roofBase.RoofType.FamilyName}_{roofBase.RoofType.Name}";
                SetSweetsPropsOnSystemFamily(doc, roofBase.RoofType, BuiltInCategory.OST_Roofs,
                    url, imageurl, mName, pName, cost, code, downloadImage);
            }
            var gutter = element as Gutter;
            if (gutter != null)
            {
                _familyType = $"{gutter.GutterType.FamilyName}_{gutter.GutterType.Name}";
                SetSweetsPropsOnSystemFamily(doc, gutter.GutterType, BuiltInCategory.OST_Gutter,
                    url, imageurl, mName, pName, cost, code, downloadImage);
            }
            var fascia = element as Fascia;
            if (fascia != null)
            {
                _familyType = $"{fascia.FasciaType.FamilyName}_{fascia.FasciaType.Name}";
                SetSweetsPropsOnSystemFamily(doc, fascia.FasciaType, BuiltInCategory.OST_Fascia,
                    url, imageurl, mName, pName, cost, code, downloadImage);
            }
            var pipe = element as Pipe;
            if (pipe != null)
            {
                _familyType = $"{pipe.PipeType.FamilyName}_{pipe.PipeType.Name}";
                SetSweetsPropsOnSystemFamily(doc, pipe.PipeType, BuiltInCategory.OST_PipeCurves,
                    url, imageurl, mName, pName, cost, code, downloadImage);
            }
            var wire = element as Wire;
            if (wire != null)
            {
                var id = wire.GetTypeId();
                var wireType = doc.GetElement(id) as WireType;
                if (wireType != null)
                {
                    _familyType = $"{wireType.FamilyName}_{wireType.Name}";
                    SetSweetsPropsOnSystemFamily(doc, wireType, BuiltInCategory.OST_Wire,
                        url, imageurl, mName, pName, cost, code, downloadImage);
                }
            }
            var duct = element as Duct;
            if (duct != null)
            {
                _familyType = $"{duct.DuctType.FamilyName}_{duct.DuctType.Name}";
                SetSweetsPropsOnSystemFamily(doc, duct.DuctType, BuiltInCategory.OST_DuctCurves,
                    url, imageurl, mName, pName, cost, code, downloadImage);
            }
            var flexDuct = element as FlexDuct;
            if (flexDuct != null)
            {
                _familyType = $"{flexDuct.FlexDuctType.FamilyName}_{flexDuct.FlexDuctType.Name}";
                SetSweetsPropsOnSystemFamily(doc, flexDuct.FlexDuctType, BuiltInCategory.OST_FlexDuctCurves,
                    url, imageurl, mName, pName, cost, code, downloadImage);
            }
            var flexPipe = element as FlexPipe;
            if (flexPipe != null)
            {
                _familyType = $"{flexPipe.FlexPipeType.FamilyName}_{flexPipe.FlexPipeType.Name}";
                SetSweetsPropsOnSystemFamily(doc, flexPipe.FlexPipeType, BuiltInCategory.OST_FlexPipeCurves,
                    url, imageurl, mName, pName, cost, code, downloadImage);
            }
            var mullion = element as Mullion;
            if (mullion != null)
            {
                // Mullion and panel types pass false for downloadImage, so no image is fetched for
                // them even when the caller asked for one.
                _familyType = $"{mullion.MullionType.FamilyName}_{mullion.MullionType.Name}";
                SetSweetsPropsOnSystemFamily(doc, mullion.MullionType, BuiltInCategory.OST_CurtainWallMullions,
                    url, imageurl, mName, pName, cost, code, false);
            }
            var panel = element as Panel;
            if (panel != null)
            {
                _familyType = $"{panel.PanelType.FamilyName}_{panel.PanelType.Name}";
                SetSweetsPropsOnSystemFamily(doc, panel.PanelType, BuiltInCategory.OST_CurtainWallPanels,
                    url, imageurl, mName, pName, cost, code, false);
            }
            var stairs = element as Stairs;
            if (stairs != null)
            {
                // Stairs, railings and cable trays resolve their type by id in the same way as
                // ceilings, and a failed cast skips tagging for that element.
                var id = stairs.GetTypeId();
                var stairsType = doc.GetElement(id) as StairsType;
                if (stairsType != null)
                {
                    _familyType = $"{stairsType.FamilyName}_{stairsType.Name}";
                    SetSweetsPropsOnSystemFamily(doc, stairsType, BuiltInCategory.OST_Stairs,
                        url, imageurl, mName, pName, cost, code, downloadImage);
                }
            }
            var railing = element as Railing;
            if (railing != null)
            {
                var id = railing.GetTypeId();
                var railingType = railing.Document.GetElement(id) as RailingType;
                if (railingType != null)
                {
                    _familyType = $"{railingType.FamilyName}_{railingType.Name}";
                    SetSweetsPropsOnSystemFamily(doc, railingType, BuiltInCategory.OST_StairsRailing,
                        url, imageurl, mName, pName, cost, code, downloadImage);
                }
            }
            var trays = element as CableTray;
            if (trays != null)
            {
                var id = trays.GetTypeId();
                var trayType = trays.Document.GetElement(id) as CableTrayType;
                if (trayType != null)
                {
                    _familyType = $"{trayType.FamilyName}_{trayType.Name}";
                    SetSweetsPropsOnSystemFamily(doc, trayType, BuiltInCategory.OST_CableTray,
                        url, imageurl, mName, pName, cost, code, downloadImage);
                }
            }
        }
        /// <summary>
        /// Ensures the project parameters exist, bound by type under the given category, then
        /// writes the six values and, when the url is non-empty and images are wanted, downloads
        /// the image beside the project file and sets it as the type image. Errors are shown and
        /// swallowed, so the remaining casts in the caller still run and WebClick still posts.
        /// </summary>
        private void SetSweetsPropsOnSystemFamily(Autodesk.Revit.DB.Document doc, Element element, BuiltInCategory builtInCategory,
            string url, string imageurl, string mName, string pName, string cost, string code, bool downloadImage = true)
        {
            try
            {
                // Only the url parameter is checked. If it already exists, the other five are
                // assumed present, and any that are missing are skipped when values are set.
                if (!AlviRo.HasSweetUrlParam(element))
                {
                    RawCreateProjectParameter(doc, builtInCategory, false);
                }
                SetPropsOnSystemFamily(doc, element, url, imageurl, mName, pName, cost, code);

                // The url value is checked after it is written, so a click with an empty url
                // clears the values without touching the type image.
                if (AlviRo.HasSweetUrlValue(element))
                {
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
        /// Writes all six values in one transaction, so they change together or not at all. A
        /// parameter the element lacks is skipped. Cost is written as a string, matching the Text
        /// definitions created in RawCreateProjectParameter. The view model hears about the change
        /// only after the commit succeeds.
        /// </summary>
        private void SetPropsOnSystemFamily(Autodesk.Revit.DB.Document doc, Element element,
            string url, string imageurl, string mName, string pName, string cost, string code)
        {
            if (doc == null || element == null) { return; }

            using (var tr = new Transaction(doc, "AddCustomPropsToElement"))
            {
                tr.Start();
                try
                {
                    var prop = AlviRo.GetParameter(element, AlviRo.ProductUrl);
                    if (prop != null)
                    {
                        prop.Set(url);
                    }
                    prop = AlviRo.GetParameter(element, AlviRo.ProductImageUrl);
                    if (prop != null)
                    {
                        prop.Set(imageurl);
                    }
                    prop = AlviRo.GetParameter(element, AlviRo.ProductManufacturer);
                    if (prop != null)
                    {
                        prop.Set(mName);
                    }
                    prop = AlviRo.GetParameter(element, AlviRo.ProductModel);
                    if (prop != null)
                    {
                        prop.Set(pName);
                    }
                    prop = AlviRo.GetParameter(element, AlviRo.ProductCost);
                    if (prop != null)
                    {
                        prop.Set(cost);
                    }
                    prop = AlviRo.GetParameter(element, AlviRo.ProductAssemblyCode);
                    if (prop != null)
                    {
                        prop.Set(code);
                    }
                    tr.Commit();
                    if (ViewModelObject != null)
                    {
                        ViewModelObject.SetMaterialURL(SelectedMaterial, url, mName, pName);
                    }
                }
                catch (Exception)
                {
                    tr.RollBack();
                    throw;
                }
            }
        }
        /// <summary>
        /// Points the element's type image at the downloaded file. When the parameter already
        /// refers to an ImageType, that image is reloaded from the new file instead of adding
        /// another image element. Otherwise a new one is created. A missing or read-only parameter
        /// leaves the model unchanged, yet the transaction still commits.
        /// </summary>
        private void UpdateTypeImagePropInSystemFamily(Autodesk.Revit.DB.Document doc, Element element)
        {
            if (doc == null || element == null) { return; }
            if (!System.IO.File.Exists(_imageFullPath))
            {
                return;
            }
            using (var tr = new Transaction(doc, "UpdateTypeImage"))
            {
                tr.Start();
                try
                {
                    var prop = AlviRo.GetParameter(element, AlviRo.TypeImage);

                    if (prop != null && prop.IsReadOnly == false)
                    {
                        var elementId = prop.AsElementId();
                        var imgType = doc.GetElement(elementId) as ImageType;
                        if (imgType != null)
                        {
                            imgType.ReloadFrom(_imageFullPath);
                        }
                        else
                        {
                            imgType = ImageType.Create(doc, _imageFullPath);
                        }
                        if (imgType != null)
                        {
                            prop.Set(imgType.Id);
                        }
                    }
                    tr.Commit();
                }
                catch (Exception)
                {
                    tr.RollBack();
                    throw;
                }
            }
        }
        /// <summary>
        /// Tags a family instance through its type. The instance name is stored in _familyType, and
        /// SetSweetsPropsOnFamilySymbol matches it against the type names inside the family
        /// document.
        /// </summary>
        private void SetSweetsPropsOnFamilyInstance(Autodesk.Revit.DB.Document doc, Element element,
            string url, string imageurl, string mName, string pName, string cost, string code, 
            bool downloadImage = true, bool deletePropFeilds = false)
        {
            var famInst = element as FamilyInstance;
            if (famInst != null)
            {
                _familyType = famInst.Name;
                // An instance needs a category name and a type before its family can be edited.
                if (!string.IsNullOrEmpty(famInst.Category.Name) && famInst.Symbol != null)
                {
                    SetSweetsPropsOnFamilySymbol(doc, famInst.Symbol, url, imageurl, mName, pName, cost, code, downloadImage, deletePropFeilds);
                }
            }
        }
        /// <summary>
        /// Edits the family behind famSymbol in its own family document. It optionally adds the two
        /// url parameters, then sets values on the type named _familyType, saves the file, reloads
        /// the family into the project and closes the document. After a successful save, it
        /// downloads the image and runs a second edit for the type image. EditFamily opens the
        /// family document, which requires that no transaction is open on the project, and each
        /// step here opens its own.
        /// </summary>
        private void SetSweetsPropsOnFamilySymbol(Autodesk.Revit.DB.Document doc,
            FamilySymbol famSymbol, string url, string imageurl, string mName, string pName, string cost,
            string code, bool downloadImage = true, bool deletePropFeilds = false)
        {
            if (famSymbol == null || string.IsNullOrEmpty(_familyType))
                return;
            // Captured before the family editing starts and used to post the status text once
            // tagging is finished.
            var pId = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            var famDoc = famSymbol.Family;

            var familyDoc = doc.EditFamily(famDoc);
            var familyManager = familyDoc.FamilyManager;

            if (!deletePropFeilds)
            {
                // Only the url parameter is checked. When it is missing, both url parameters are
                // added as type parameters. Manufacturer, model, cost and code are never added
                // here; they are filled only when the family already defines them.
                var invalidParam = familyManager.GetParameters().FirstOrDefault(
                   p => p.Definition.Name == AlviRo.ProductUrl);

                if (invalidParam == null)
                {
                    using (var tas = new Transaction(familyDoc, "AddFamilyParam"))
                    {
                        try
                        {
                            tas.Start();
                            familyManager.AddParameter(
                                AlviRo.ProductUrl, BuiltInParameterGroup.PG_IDENTITY_DATA, ParameterType.URL, false);
                            familyManager.AddParameter(
                                AlviRo.ProductImageUrl, BuiltInParameterGroup.PG_IDENTITY_DATA, ParameterType.URL, false);
                            tas.Commit();
                        }
                        catch (Exception ex)
                        {
                            // The message is shown, the step is undone, and the exception is
                            // rethrown, so the caller's handler reports it as well.
                            TaskDialog.Show("Sweets App", "Not able to set data on family :" + ex.Message);
                            tas.RollBack();
                            throw;
                        }
                    }
                }
            }
            using (var tr = new Transaction(familyDoc, "EditFamilyParam"))
            {
                tr.Start();

                // Values are written to the current type. An existing type with the same name
                // becomes current. When no type matches, a new type with that name is made, for
                // example a missing "36x84" type is created and then filled.
                var foundFamilyType = familyManager.Types.Cast<FamilyType>().FirstOrDefault(ftype => ftype.Name == _familyType);
                if (foundFamilyType != null)
                {
                    familyManager.CurrentType = foundFamilyType;
                }
                else
                {
                    familyManager.NewType(_familyType);
                }

                var urlParam = familyManager.GetParameters().FirstOrDefault(
                    p => p.Definition.Name == AlviRo.ProductUrl);

                if (urlParam != null)
                {
                    // When deleting, the url and image url parameters are removed from the family,
                    // while the four product fields below are still set to the passed values.
                    if (deletePropFeilds)
                    {
                        familyManager.RemoveParameter(urlParam);
                    }
                    else
                    {
                        familyManager.Set(urlParam, url);
                    }
                }

                var imageUrlParam = familyManager.GetParameters().FirstOrDefault(
                    p => p.Definition.Name == AlviRo.ProductImageUrl);

                if (imageUrlParam != null)
                {
                    if (deletePropFeilds)
                    {
                        familyManager.RemoveParameter(imageUrlParam);
                    }
                    else
                    {
                        familyManager.Set(imageUrlParam, imageurl);
                    }
                }

                var prop = familyManager.GetParameters().FirstOrDefault(
                   p => p.Definition.Name == AlviRo.ProductModel);
                // Parameters driven by a formula are skipped, since their value comes from the
                // formula and cannot be set directly.
                if (prop != null && !prop.IsDeterminedByFormula)
                {
                    familyManager.Set(prop, pName);
                }

                prop = familyManager.GetParameters().FirstOrDefault(
                    p => p.Definition.Name == AlviRo.ProductManufacturer);
                if (prop != null && !prop.IsDeterminedByFormula)
                {
                    familyManager.Set(prop, mName);
                }

                prop = familyManager.GetParameters().FirstOrDefault(
                    p => p.Definition.Name == AlviRo.ProductCost);
                if (prop != null && !prop.IsDeterminedByFormula)
                {
                    // Cost is parsed with the current culture into a number for the family
                    // parameter. For example, "12.5" gives 12.5, while an empty or unparsable text
                    // such as "$12" gives 0.0.
                    var costValue = 0.0;
                    if (!string.IsNullOrEmpty(cost))
                    {
                        costValue = double.TryParse(cost, out costValue) ? costValue : 0.0;
                    }
                    familyManager.Set(prop, costValue);
                }
                prop = familyManager.GetParameters().FirstOrDefault(
                    p => p.Definition.Name == AlviRo.ProductAssemblyCode);
                if (prop != null && !prop.IsDeterminedByFormula)
                {
                    familyManager.Set(prop, code);
                }

                // When all six values are empty, the click counts as clearing the tag, so the type
                // image is also reset to no image.
                if (string.IsNullOrEmpty(url) && string.IsNullOrEmpty(imageurl) &&
                    string.IsNullOrEmpty(mName) && string.IsNullOrEmpty(pName) && 
                    string.IsNullOrEmpty(cost) && string.IsNullOrEmpty(code))
                {
                    var imageUrlParamEmpty = familyManager.GetParameters().FirstOrDefault(
                        p => p.Definition.Name == AlviRo.TypeImage);
                    if (imageUrlParamEmpty != null)
                    {
                        familyManager.Set(imageUrlParamEmpty, ElementId.InvalidElementId);
                    }
                }
                tr.Commit();
            }


            if (ViewModelObject != null)
            {
                ViewModelObject.UpdateSelectedTaggingItem(url, mName, pName);
            }
            // The family is saved first, then reloaded into the project with FamilyOption(true),
            // then closed without saving again. The reload happens even when the save failed or
            // was cancelled, so the project still receives the new values.
            _familyDocSavedSuccess = SaveFamilyDocument(familyDoc, famSymbol.Category.Name, false);
            familyDoc.LoadFamily(doc, new FamilyOption(true));
            familyDoc.Close(false);
            // The image goes into the same folder as the saved family file, and only after that
            // file exists.
            if (_familyDocSavedSuccess)
            {
                if (downloadImage && DownloadImageFileForElement(_familyDocFullPath))
                {
                    UpdateTypeImagePropertyInFamilyDoc(famSymbol);
                }
            }

            UiHelper.SetStatusText(pId, "TAGit data has been added to selected family instance ");
        }
        /// <summary>
        /// Opens the family a second time to point the type image of _familyType at the downloaded
        /// file. It reuses the referenced ImageType when one exists and creates one otherwise, then
        /// overwrites the family file saved earlier, reloads the family into the project and closes
        /// it. Missing image or family files make it return without changes, and errors are shown
        /// rather than rethrown.
        /// </summary>
        private void UpdateTypeImagePropertyInFamilyDoc(FamilySymbol famSymbol)
        {
            if (famSymbol == null) return;

            try
            {
                if (!System.IO.File.Exists(_imageFullPath))
                {
                    return;
                }

                if (!System.IO.File.Exists(_familyDocFullPath))
                {
                    return;
                }
                var doc = _mUiDoc.Document;
                var famDoc = famSymbol.Family;
                var familyDoc = doc.EditFamily(famDoc);
                if (familyDoc != null)
                {
                    var familyManager = familyDoc.FamilyManager;
                    using (var trans = new Transaction(familyDoc, "UpdateTypeImage"))
                    {
                        trans.Start();

                        var foundFamilyType = familyManager.Types.Cast<FamilyType>().FirstOrDefault(ftype => ftype.Name == _familyType);

                        if (foundFamilyType != null)
                        {
                            familyManager.CurrentType = foundFamilyType;
                        }
                        else
                        {
                            familyManager.NewType(_familyType);
                        }
                        var imgParam = familyManager.GetParameters().FirstOrDefault(
                            p => p.Definition.Name == AlviRo.TypeImage);

                        // The current type is the one found by name or the one just created.
                        var elementId = familyManager.CurrentType.AsElementId(imgParam);

                        // The element id comes from the current type's value, so each type keeps
                        // its own image reference.
                        var imgType = familyDoc.GetElement(elementId) as ImageType;

                        if (imgType != null)
                        {
                            imgType.ReloadFrom(_imageFullPath);
                        }
                        else
                        {
                            imgType = ImageType.Create(familyDoc, _imageFullPath);
                        }
                        if (imgType != null)
                        {
                            familyManager.Set(imgParam, imgType.Id);
                        }

                        trans.Commit();
                    }
                    // Overwrites the file chosen in SaveFamilyDocument, so the saved family and
                    // the loaded family both carry the image.
                    var saveOptions = new SaveAsOptions { OverwriteExistingFile = true };
                    familyDoc.SaveAs(_familyDocFullPath, saveOptions);

                    familyDoc.LoadFamily(doc, new FamilyOption(true));
                    familyDoc.Close(false);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Sweets App - Error in adding image file info to the family document file", ex.Message);
            }
        }
        /// <summary>
        /// Does the same type image update as the FamilySymbol overload, but finds the family
        /// through a FamilyInstance's type. For any other element it returns without changes.
        /// </summary>
        private void UpdateTypeImagePropertyInFamilyDoc(Element famInst)
        {
            if (famInst == null) return;
            try
            {
                if (!System.IO.File.Exists(_imageFullPath))
                {
                    return;
                }

                if (!System.IO.File.Exists(_familyDocFullPath))
                {
                    return;
                }
                var famInstance = famInst as FamilyInstance;
                if (famInstance == null)
                {
                    return;
                }
                var doc = _mUiDoc.Document;
                var famDoc = famInstance.Symbol.Family;
                var familyDoc = doc.EditFamily(famDoc);
                if (familyDoc != null)
                {
                    var familyManager = familyDoc.FamilyManager;
                    using (var trans = new Transaction(familyDoc, "UpdateTypeImage"))
                    {
                        trans.Start();

                        var foundFamilyType = familyManager.Types.Cast<FamilyType>().FirstOrDefault(ftype => ftype.Name == _familyType);

                        if (foundFamilyType != null)
                        {
                            familyManager.CurrentType = foundFamilyType;
                        }
                        else
                        {
                            familyManager.NewType(_familyType);
                        }
                        var imgParam = familyManager.GetParameters().FirstOrDefault(
                            p => p.Definition.Name == AlviRo.TypeImage);

                        var elementId = familyManager.CurrentType.AsElementId(imgParam);

                        var imgType = familyDoc.GetElement(elementId) as ImageType;

                        if (imgType != null)
                        {
                            imgType.ReloadFrom(_imageFullPath);
                        }
                        else
                        {
                            imgType = ImageType.Create(familyDoc, _imageFullPath);
                        }
                        if (imgType != null)
                        {
                            familyManager.Set(imgParam, imgType.Id);
                        }

                        trans.Commit();
                    }
                    var saveOptions = new SaveAsOptions { OverwriteExistingFile = true };
                    familyDoc.SaveAs(_familyDocFullPath, saveOptions);

                    familyDoc.LoadFamily(doc, new FamilyOption(true));
                    familyDoc.Close(false);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Sweets App - Error in adding image file info to the family document file", ex.Message);
            }
        }
        /// <summary>
        /// Chooses where to save the family document and saves it, returning false when the user
        /// cancels or the save throws. The target is the family's own path when it has one;
        /// otherwise it is a default folder for the category name under the project folder, plus
        /// the document title. Without overWriteWithoutAsking, a dialog is skipped only when the
        /// project folder is writable and the target file does not exist yet. Any existing target,
        /// such as a family opened from a library file, makes the user choose a location.
        /// </summary>
        private bool SaveFamilyDocument(Autodesk.Revit.DB.Document familyDoc, string familyName, bool overWriteWithoutAsking)
        {
            var fileSaveSuccess = true;
            try
            {
                var pathName = familyDoc.PathName;
                if (!string.IsNullOrEmpty(pathName))
                {
                    _familyDocFullPath = pathName;
                }
                else
                {
                    var folder = AlviRo.CreateDefaultFamilyDocFolder(_projectFileFolder, familyName);
                    _familyDocFullPath = Path.Combine(folder, familyDoc.Title);
                }
                var showSaveAsDlg = false;
                if (!overWriteWithoutAsking)
                {
                    showSaveAsDlg = true;
                    if (_hasWriteAccessToDir)
                    {
                        if (!string.IsNullOrEmpty(_familyDocFullPath))
                        {
                            // IsFileReadOnly returns false for a file that does not exist, so in
                            // practice this test is whether the target file already exists.
                            if (!IsFileReadOnly(_familyDocFullPath) && !System.IO.File.Exists(_familyDocFullPath))
                            {
                                showSaveAsDlg = false;
                            }
                        }
                    }
                }
                if (showSaveAsDlg)
                {
                    var saveDlg = new SaveFileDialog
                    {
                        InitialDirectory = Path.GetDirectoryName(_familyDocFullPath),
                        FileName = familyDoc.Title,
                        Title = @"Save Family doc",
                        DefaultExt = @"rfa",
                        AddExtension = true,
                        Filter = @"Family File (*.rfa)|*.rfa|All Files(*.*)|*.*",
                    };

                    // Cancelling the dialog saves nothing and reports failure, which also skips
                    // the image download in the caller.
                    if (saveDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        _familyDocFullPath = saveDlg.FileName;
                        var saveOptions = new SaveAsOptions { OverwriteExistingFile = true };
                        familyDoc.SaveAs(_familyDocFullPath, saveOptions);
                    }
                    else
                    {
                        fileSaveSuccess = false;
                    }
                }
                else
                {
                    var saveOptions = new SaveAsOptions { OverwriteExistingFile = true };
                    familyDoc.SaveAs(_familyDocFullPath, saveOptions);
                }
            }
            catch (Exception ex)
            {
                // A failed save is reported both by a dialog and by the false result.
                fileSaveSuccess = false;
                TaskDialog.Show("Sweets App - Error in saving family document file", ex.Message);
            }
            return fileSaveSuccess;
        }
        /// <summary>
        /// Treats an empty path as read-only, a missing file as writable, and otherwise reads the
        /// file's ReadOnly attribute.
        /// </summary>
        private bool IsFileReadOnly(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath)) return true;
            if (System.IO.File.Exists(fullPath))
            {
                var attributes = System.IO.File.GetAttributes(fullPath);
                return ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
            }
            return false;
        }

        /// <summary>
        /// Tags a spatial element itself, binding parameters by instance so each room keeps its own
        /// values. The flow matches the system family path: create parameters if the url parameter
        /// is missing, set the values, then the optional image step.
        /// </summary>
        private void SetSweetsPropsOnRoom(Autodesk.Revit.DB.Document doc, Element element, BuiltInCategory builtInCategory,
            string url, string imageurl, string mName, string pName, string cost, string code,
            bool downloadImage = true, bool deletePropFeilds = false)
        {
            try
            {
                if (!AlviRo.HasSweetUrlParam(element))
                {
                    RawCreateProjectParameter(doc, builtInCategory, true);
                }
                SetPropsOnRoomElement(doc, element, url, imageurl, mName, pName, cost, code);

                if (AlviRo.HasSweetUrlValue(element))
                {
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
        /// Writes the six values to the element in one transaction, with the same skip, rollback
        /// and rethrow rules as SetPropsOnSystemFamily.
        /// </summary>
        private void SetPropsOnRoomElement(Autodesk.Revit.DB.Document doc, Element element,
            string url, string imageurl, string mName, string pName, string cost, string code,
            bool deletePropFeilds = false)
        {
            if (doc == null || element == null) { return; }
            using (var tr = new Transaction(doc, "AddCustomPropsToElement"))
            {
                tr.Start();
                try
                {
                    var prop = AlviRo.GetParameter(element, AlviRo.ProductUrl);
                    if (prop != null)
                    {
                        prop.Set(url);
                    }
                    prop = AlviRo.GetParameter(element, AlviRo.ProductImageUrl);
                    if (prop != null)
                    {
                        prop.Set(imageurl);
                    }
                    prop = AlviRo.GetParameter(element, AlviRo.ProductManufacturer);
                    if (prop != null)
                    {
                        prop.Set(mName);
                    }
                    prop = AlviRo.GetParameter(element, AlviRo.ProductModel);
                    if (prop != null)
                    {
                        prop.Set(pName);
                    }
                    prop = AlviRo.GetParameter(element, AlviRo.ProductCost);
                    if (prop != null)
                    {
                        prop.Set(cost);
                    }
                    prop = AlviRo.GetParameter(element, AlviRo.ProductAssemblyCode);
                    if (prop != null)
                    {
                        prop.Set(code);
                    }
                    tr.Commit();
                    if (ViewModelObject != null)
                    {
                        ViewModelObject.SetMaterialURL(SelectedMaterial, url, mName, pName);
                    }
                }
                catch (Exception)
                {
                    tr.RollBack();
                    throw;
                }
            }
        }
        /// <summary>
        /// Tags each material of the element whose name equals the selected tagging item's name
        /// exactly. Paint materials or the element's material ids are used, depending on the
        /// selected item. The view model must be set, since its selected item is read directly;
        /// TagElements calls this only when it is. For walls, the materials of the wall type's
        /// sweeps and reveals are then tagged too.
        /// </summary>
        private void SetSweetsTagToMaterials(Autodesk.Revit.DB.Document doc,
          string url, string imageurl, string mName, string pName, string cost, 
            string code, Element famInst, bool deletePropFeilds = false)
        {
            if (famInst == null) return;
           
            ICollection<ElementId> materialIds;
            if (ViewModelObject.SelectedTaggingItem.IsPaintMaterial)
            {
                materialIds = AlviRo.GetMaterialsAsPaintIdsFromAllElements(famInst);
            }
            else
            {
                materialIds = AlviRo.GetMaterialIds(famInst);
            }
            // A null material list ends the method before the wall sweep step as well.
            if (materialIds == null) return;
            foreach (var materialId in materialIds)
            {
                var mat = doc.GetElement(materialId) as Material;
                if (mat != null && mat.Name == ViewModelObject.SelectedTaggingItem.Name)
                {
                    SetSweetsTagToMaterial(doc, url, imageurl, mName, pName, cost, code, mat, deletePropFeilds);
                }
            }
            var wall = famInst as Wall;
            if (wall == null) { return; }
            SetSweetsTagToWallSweepsMaterials(wall, url, imageurl, mName, pName, cost, code, deletePropFeilds);
        }
        /// <summary>
        /// Merges the sweep and reveal entries of the wall type's layer structure into one list,
        /// resolves each material id, and tags those whose name matches the selected item. A
        /// material used by several sweeps is tagged once per sweep.
        /// </summary>
        private void SetSweetsTagToWallSweepsMaterials(
            Autodesk.Revit.DB.Wall wall,
            string url, string imageurl, string mName, string pName, string cost, string code,
            bool deletePropFeilds = false)
        {
            if (wall == null) return;
            var doc = wall.Document;
            var compoundStruct = wall.WallType.GetCompoundStructure();
            // Wall types without a layer structure have no sweeps to tag.
            if (compoundStruct == null) return;
            var profileWallSweeps =
                wall.WallType.GetCompoundStructure().GetWallSweepsInfo(WallSweepType.Sweep);
            var regionWallSweeps =
                wall.WallType.GetCompoundStructure().GetWallSweepsInfo(WallSweepType.Reveal);
            foreach (var sweepProfile in regionWallSweeps)
            {
                profileWallSweeps.Add(sweepProfile);
            }
            var filteredMats = profileWallSweeps.Select(wsInfo =>
                    doc.GetElement(wsInfo.MaterialId)).Where(mat => mat != null);
            var selected = filteredMats.Where(mat => mat.Name == ViewModelObject.SelectedTaggingItem.Name);
            foreach (var m in selected)
            {
                SetSweetsTagToMaterial(doc, url, imageurl, mName, pName, cost, code, (Material)m, deletePropFeilds);
            }
        }
        /// <summary>
        /// Writes the product values onto one material inside a transaction. If the url parameter
        /// is missing, instance parameters are first created on the materials category, but only
        /// the two url parameters are bound there. Manufacturer, model, cost and code are therefore
        /// set only when the material already has such parameters, and every match of those names
        /// is set. Deleting removes the project binding of a url parameter, which affects every
        /// material and not just this one.
        /// </summary>
        public void SetSweetsTagToMaterial(Autodesk.Revit.DB.Document doc,
           string url, string imageurl, string mName, string pName, string cost, string code, Material mat,
            bool deletePropFeilds = false)
        {
            if (!AlviRo.HasSweetUrlParam(mat))
            {
                RawCreateProjectParameter(doc, BuiltInCategory.OST_Materials, true);
            }
            using (var tr = new Transaction(doc, "trMaterial"))
            {
                tr.Start();
                try
                {
                    var prop = AlviRo.GetParameter(
                        mat, BuiltInParameterGroup.PG_IDENTITY_DATA, AlviRo.ProductUrl);
                    if (prop != null)
                    {
                        if (deletePropFeilds)
                        {
                            doc.ParameterBindings.Remove(prop.Definition);
                        }
                        else
                        {
                            prop.Set(url);
                        }
                    }
                    prop = AlviRo.GetParameter(
                        mat, BuiltInParameterGroup.PG_IDENTITY_DATA, AlviRo.ProductImageUrl);
                    if (prop != null)
                    {
                        if (deletePropFeilds)
                        {
                            doc.ParameterBindings.Remove(prop.Definition);
                        }
                        else
                        {
                            prop.Set(imageurl);
                        }
                    }
                    var props = AlviRo.GetParameters(
                        mat, BuiltInParameterGroup.PG_IDENTITY_DATA, AlviRo.ProductManufacturer);
                    foreach (var p in props)
                    {
                        p.Set(mName);
                    }
                    props = AlviRo.GetParameters(mat, BuiltInParameterGroup.PG_IDENTITY_DATA, AlviRo.ProductModel);
                    foreach (var p in props)
                    {
                        p.Set(pName);
                    }
                    prop = AlviRo.GetParameter(
                        mat, BuiltInParameterGroup.PG_IDENTITY_DATA, AlviRo.ProductCost);
                    if (prop != null)
                    {
                        prop.Set(cost);
                    }
                    prop = AlviRo.GetParameter(
                        mat, BuiltInParameterGroup.PG_IDENTITY_DATA, AlviRo.ProductAssemblyCode);
                    if (prop != null)
                    {
                        prop.Set(code);
                    }
                    // The view model is refreshed only after the commit, so a rolled back write
                    // leaves it unchanged.
                    tr.Commit();
                    if (ViewModelObject != null)
                    {
                        ViewModelObject.UpdateSelectedTaggingItem(url, mName, pName);
                    }
                }
                catch (Exception)
                {
                    tr.RollBack();
                    throw;
                }
            }
        }
        /// <summary>
        /// Downloads the latest click's image next to the given file and returns true on success.
        /// Both _familyType and the image url must be non-empty. The name joins the file's base
        /// name and the type name, keeping the url's extension: family file "Door.rfa", type
        /// "36x84" and an image ending in ".png" give "Door_36x84.png" in the family folder. Errors
        /// are shown and return false.
        /// </summary>
        private bool DownloadImageFileForElement(string fileFullPath)
        {
            if (!string.IsNullOrEmpty(_familyType) && !string.IsNullOrEmpty(_imageUrlForDownload))
            {
                try
                {
                    var familyImageFileName = CreateImageFileName(Path.GetFileNameWithoutExtension(fileFullPath), _familyType);
                    _imageFullPath = Path.Combine(Path.GetDirectoryName(fileFullPath), familyImageFileName);
                    if (string.IsNullOrEmpty(_imageFullPath))
                    {
                        return false;
                    }
                    var wc = new System.Net.WebClient();
                    // An existing file at the target is never overwritten silently. The user picks
                    // a name, and cancelling skips the image and returns false.
                    if (IsFileReadOnly(_imageFullPath) || System.IO.File.Exists(_imageFullPath))
                    {
                        var saveDlg = new SaveFileDialog
                        {
                            InitialDirectory =
                                Path.GetDirectoryName(_imageFullPath),
                            FileName = Path.GetFileName(_imageFullPath),
                            Title = @"Save Image file",
                            Filter = @"All Files(*.*)|*.*"
                        };

                        if (saveDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            _imageFullPath = saveDlg.FileName;
                            wc.DownloadFile(_imageUrlForDownload, _imageFullPath);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // The download blocks until the file is written or an exception is thrown.
                        wc.DownloadFile(_imageUrlForDownload, _imageFullPath);
                    }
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
        /// Returns an empty name when either part is empty. Otherwise it joins base name,
        /// underscore, type name and the image url's extension, for example "Door", "36x84" and
        /// ".jpg" give "Door_36x84.jpg". The result is then stripped of characters not allowed in
        /// file names.
        /// </summary>
        private string CreateImageFileName(string fileNameWithoutExt, string familyType)
        {
            if (string.IsNullOrEmpty(fileNameWithoutExt) || string.IsNullOrEmpty(familyType))
                return string.Empty;
            var ext = Path.GetExtension(_imageUrlForDownload);
            var fileName = $"{fileNameWithoutExt}_{familyType}{ext}";
            return RemoveInvalidCharFromFileName(fileName);
        }

        /// <summary>
        /// Builds a regular expression character class from all invalid file name characters,
        /// escaped, and deletes every match. For example, "A/B:C.png" becomes "ABC.png". Path
        /// separators are removed too, so the result cannot point into another folder.
        /// </summary>
        public static string RemoveInvalidCharFromFileName(string fileName)
        {
            var invalid = Path.GetInvalidFileNameChars();
            var invalidCharsRemoves = new string(invalid);
            var invalidCharsEcape = $"[{Regex.Escape(invalidCharsRemoves)}]";
            var nameWithoutInvançidChars = Regex.Replace(fileName, invalidCharsEcape, "");
            return nameWithoutInvançidChars;
        }

        /// <summary>
        /// Creates the six product parameters and binds them to one category in the document of the
        /// active UI view. It opens its own transaction, so callers run it before starting theirs.
        /// Each parameter gets its own group and a Text definition in a temporary shared parameter
        /// file. The user's shared parameter file setting is restored afterwards. Failures are
        /// shown and rolled back without rethrowing, so callers go on and skip the parameters that
        /// were not created.
        /// </summary>
        public static void RawCreateProjectParameter(Autodesk.Revit.DB.Document document,
            BuiltInCategory bic, bool inst)
        {
            Autodesk.Revit.DB.Transaction tr = new Autodesk.Revit.DB.Transaction(document, "AddCustomProps");
            tr.Start();
            var SharedParamFile = document.Application.SharedParametersFilename;
            try
            {

                var cat = document.Settings.Categories[bic];
                var app = document.Application;
                var creApp = app.Create;
                var tmpCatSet = creApp.NewCategorySet();
                tmpCatSet.Insert(cat);

                // A temporary shared parameter file, created here and deleted below.
                var tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
                // The created stream is closed at once so the empty file is free before Revit
                // opens it as the shared parameter file.
                using (File.Create(tempFile)) { }
                // Switches the application-wide shared parameter file. It is restored below, and
                // in the catch if anything throws before that.
                app.SharedParametersFilename = tempFile;

                // Each definition reopens the temporary file and adds a group named after the
                // parameter, holding that one Text definition.
                var productUrl =
                    app.OpenSharedParameterFile()
                        .Groups
                        .Create(AlviRo.ProductUrl)
                        .Definitions
                        .Create(new ExternalDefinitionCreationOptions(AlviRo.ProductUrl,
                            ParameterType.Text)) as ExternalDefinition;
                var productImageUrl =
                    app.OpenSharedParameterFile()
                        .Groups
                        .Create(AlviRo.ProductImageUrl)
                        .Definitions
                        .Create(new ExternalDefinitionCreationOptions(AlviRo.ProductImageUrl,
                            ParameterType.Text)) as ExternalDefinition;
                var productManufacturer =
                    app.OpenSharedParameterFile()
                        .Groups
                        .Create(AlviRo.ProductManufacturer)
                        .Definitions
                        .Create(new ExternalDefinitionCreationOptions(AlviRo.ProductManufacturer,
                            ParameterType.Text)) as ExternalDefinition;
                var productModel =
                    app.OpenSharedParameterFile()
                        .Groups
                        .Create(AlviRo.ProductModel)
                        .Definitions
                        .Create(new ExternalDefinitionCreationOptions(AlviRo.ProductModel,
                            ParameterType.Text)) as ExternalDefinition;
                var productCost =
                    app.OpenSharedParameterFile()
                        .Groups
                        .Create(AlviRo.ProductCost)
                        .Definitions
                        .Create(new ExternalDefinitionCreationOptions(AlviRo.ProductCost,
                            ParameterType.Text)) as ExternalDefinition;
                var productCode =
                    app.OpenSharedParameterFile()
                        .Groups
                        .Create(AlviRo.ProductAssemblyCode)
                        .Definitions
                        .Create(new ExternalDefinitionCreationOptions(AlviRo.ProductAssemblyCode,
                            ParameterType.Text)) as ExternalDefinition;

                // Restored before the temporary file is deleted. The definitions created above are
                // still used for the bindings below.
                app.SharedParametersFilename = SharedParamFile;

                File.Delete(tempFile);
                // A type binding is the default and is used for system family types; rooms and
                // materials ask for an instance binding instead.
                Binding newCatBind = app.Create.NewTypeBinding(tmpCatSet);
                if (inst)
                {
                    newCatBind = app.Create.NewInstanceBinding(tmpCatSet);
                }

                var insFilBindings = new UIApplication(app)
                    .ActiveUIDocument.Document.ParameterBindings;

                insFilBindings.Insert(productUrl, newCatBind, BuiltInParameterGroup.PG_IDENTITY_DATA);
                insFilBindings.Insert(productImageUrl, newCatBind, BuiltInParameterGroup.PG_IDENTITY_DATA);
                // The materials category receives only the two url parameters; every other
                // category receives all six.
                if (bic != BuiltInCategory.OST_Materials)
                {
                    insFilBindings.Insert(productManufacturer, newCatBind, BuiltInParameterGroup.PG_IDENTITY_DATA);
                    insFilBindings.Insert(productModel, newCatBind, BuiltInParameterGroup.PG_IDENTITY_DATA);
                    insFilBindings.Insert(productCost, newCatBind, BuiltInParameterGroup.PG_IDENTITY_DATA);
                    insFilBindings.Insert(productCode, newCatBind, BuiltInParameterGroup.PG_IDENTITY_DATA);
                }

                tr.Commit();
            }
            catch (Exception ex)
            {
                document.Application.SharedParametersFilename = SharedParamFile;
                tr.RollBack();
                TaskDialog.Show("Sweets App - Error in adding the Sweets parameters", ex.Message);
            }
        }
    }
}
