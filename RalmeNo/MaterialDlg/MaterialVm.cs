/*
 * Builds the list of materials shown for one selected Revit element and opens a modal browser
 * window for tagging one of them. The constructor stores the command data, element and parent
 * window, sets FamilyName from the element's category and name, then ParseSelectedElement
 * dispatches on the element's concrete type to one of the Add helpers. Each helper appends
 * RevitMaterial rows to MaterialList, while ParseSelectedElement sets ElementHasSweetUrl from the
 * element's type. AddProductTAGCommand passes the clicked row's name to AddTagIt, which decides
 * whether the element itself or a material is being tagged, builds the search URL and shows the
 * browser with this view model attached. When that window closes without a true DialogResult, post
 * data is sent for the active document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using RalmeNo.Utilities;
using MelnoRo;
using Autodesk.Revit.UI;

namespace RalmeNo.MaterialDlg
{

    /// <summary>
    /// MaterialList is a plain List filled during construction, so the list itself raises no change
    /// notification; each RevitMaterial row raises its own property changes instead.
    /// </summary>
    public class MaterialVm : ViewModelBase
    {

        #region Declarations
        /// <summary>
        /// Created on the first read of AddProductTAGCommand and reused on every later read.
        /// </summary>
        private RelayCommand mAddTag;
        private readonly ExternalCommandData mCommandData;
        /// <summary>
        /// The selected element; DispayPluginText, GetMaterialURL and DisplayTagItBrowserWindow all
        /// read it, so it has to be assigned before DispayPluginText runs in the constructor.
        /// </summary>
        private readonly Element mFamilyInst;
        /// <summary>
        /// Passed through Window.GetWindow to set the Owner of the modal browser window.
        /// </summary>
        private System.Windows.Window parentWindow;
        /// <summary>
        /// Rebuilt on every DisplayTagItBrowserWindow call; this is the page address handed to
        /// BrowserView.
        /// </summary>
        private Uri sweetsUrl;
        private Uri sweetsPostdataUrl;
        private string mFamilyName;
        private bool elementHasSweetUrl;
        private bool isMaterialBaseElement;
        #endregion

        #region Constructor
        public MaterialVm(ExternalCommandData commandData, Element famInst, Window parentWnd)
        {

            mFamilyInst = famInst;
            mCommandData = commandData;
            // DispayPluginText reads mFamilyInst.Category.Name, so the element must already be
            // stored here.
            DispayPluginText();
            // MaterialList must exist before ParseSelectedElement, because every Add helper
            // appends to it.
            MaterialList = new List<RevitMaterial>();
            parentWindow = parentWnd;
            HasBrowserViewOpen = false;
            IsMaterialBaseElement = false;
            ParseSelectedElement(famInst);
        }
        #endregion

        #region parse Selected element

        /// <summary>
        /// Building the matrix list to ba added to the list view
        /// </summary>
        /// <param name="element"></param>
        private void ParseSelectedElement(Element element)
        {
            // A null element adds no rows and leaves ElementHasSweetUrl at its default of false.
            if (element == null) return;

            // The checks run in order and the first match returns. Floors and roofs walk their
            // type's compound-structure layers, walls go through AddWallComponents, and the
            // remaining types use the element's own material ids.
            if (element is Wall wall)
            {
                AddWallComponents(wall);
                this.ElementHasSweetUrl = wall.WallType.HasSweetUrlValue();
                return;
            }

            if (element is Floor floor)
            {
                AddFloorComponents(floor);
                this.ElementHasSweetUrl = floor.FloorType.HasSweetUrlValue();
                return;
            }

            if (element is Ceiling ceiling)
            {
                // The ceiling's type is fetched by id and passed to HasSweetUrlValue as a plain
                // Element.
                var id = ceiling.GetTypeId();
                var compoundstruct = ceiling.Document.GetElement(id);
                this.ElementHasSweetUrl = compoundstruct.HasSweetUrlValue();
                AddMaterialsFromComponent(ceiling);
                return;
            }

            if (element is RoofBase roof)
            {
                this.ElementHasSweetUrl = roof.RoofType.HasSweetUrlValue();
                AddRoofComponents(roof);
                return;
            }

            if (element is Pipe pipe)
            {
                this.ElementHasSweetUrl = pipe.PipeType.HasSweetUrlValue();
                AddMaterialsFromComponent(pipe);
                return;
            }

            if (element is Wire wire)
            {
                var id = wire.GetTypeId();
                // If the type lookup does not yield a WireType, neither the flag nor any rows are
                // set.
                if (wire.Document.GetElement(id) is WireType wType)
                {
                    this.ElementHasSweetUrl = wType.HasSweetUrlValue();
                    AddMaterialsFromComponent(wire);
                }
                return;
            }

            if (element is Duct duct)
            {
                this.ElementHasSweetUrl = duct.DuctType.HasSweetUrlValue();
                AddMaterialsFromComponent(duct);
                return;
            }

            if (element is FlexDuct flexD)
            {
                this.ElementHasSweetUrl = flexD.FlexDuctType.HasSweetUrlValue();
                AddMaterialsFromComponent(flexD);
                return;
            }

            if (element is FlexPipe flexP)
            {
                this.ElementHasSweetUrl = flexP.FlexPipeType.HasSweetUrlValue();
                AddMaterialsFromComponent(flexP);
                return;
            }

            // Mullion and Panel derive from FamilyInstance in the Revit API, so they are tested
            // here, before the FamilyInstance branch that would otherwise catch them.
            if (element is Mullion mull)
            {
                this.ElementHasSweetUrl = mull.MullionType.HasSweetUrlValue();
                AddMaterialsFromComponent(mull);
                return;
            }

            if (element is Panel panel)
            {
                this.ElementHasSweetUrl = panel.PanelType.HasSweetUrlValue();
                AddMaterialsFromComponent(panel);
                return;
            }

            if (element is SpatialElement space)
            {
                // Spatial elements read the flag from the element itself, not from a type.
                this.ElementHasSweetUrl = space.HasSweetUrlValue();
                AddElementMaterial(space);
                return;
            }

            if (element is Stairs stairs)
            {
                var id = stairs.GetTypeId();
                var stType = stairs.Document.GetElement(id);
                // When the type is not a StairsType, nothing is set here and control falls through
                // to the remaining checks.
                if (stType is StairsType sType)
                {
                    this.ElementHasSweetUrl = sType.HasSweetUrlValue();
                    AddMaterialsFromComponent(stairs);
                    return;
                }
            }

            if (element is Railing rail)
            {
                var id = rail.GetTypeId();
                var raType = rail.Document.GetElement(id);
                // When the type is not a RailingType, nothing is set here and control falls
                // through to the FamilyInstance check.
                if (raType is RailingType rType)
                {
                    this.ElementHasSweetUrl = rType.HasSweetUrlValue();
                    AddMaterialsFromComponent(rail);
                    return;
                }
            }

            if (element is FamilyInstance fI)
            {
                // Family instances read the flag from their Symbol; an element of a type tested
                // nowhere above adds no rows.
                this.ElementHasSweetUrl = fI.Symbol.HasSweetUrlValue();
                AddElementMaterial(element);
                return;
            }

        }

        #endregion

        #region Properties
        public string DialogTitleMsg
        {
            get;
            set;
        }

        public Uri GqdtoUrl
        {
            get;
            set;
        }

        public List<RevitMaterial> MaterialList { get; set; }

        /// <summary>
        /// AddTagIt compares the clicked row's name with this value to tell tagging the element
        /// apart from tagging one of its materials.
        /// </summary>
        public string FamilyName
        {
            get
            {
                return mFamilyName;
            }
            set
            {
                mFamilyName = value;
                OnPropertyChanged("FamilyName");
            }
        }

        /// <summary>
        /// Set by AddTagIt from the command parameter, then handed to BrowserView and
        /// GetMaterialURL.
        /// </summary>
        public string SelectedMaterial { get; set; }

        /// <summary>
        /// Set by ParseSelectedElement from the element's type, or from the element itself for
        /// spatial elements.
        /// </summary>
        public bool ElementHasSweetUrl
        {
            get { return elementHasSweetUrl; }
            set
            {
                elementHasSweetUrl = value;
                OnPropertyChanged("ElementHasSweetUrl");
            }
        }
        public bool IsMaterialBaseElement
        {
            get { return isMaterialBaseElement; }
            set
            {
                isMaterialBaseElement = value;
                OnPropertyChanged("IsMaterialBaseElement");
            }
        }

        /// <summary>
        /// True when the chosen name is anything other than FamilyName, meaning a material row was
        /// chosen.
        /// </summary>
        public bool IsTaggingToMaterial { get; set; }
        /// <summary>
        /// Starts false in the constructor and is set true just before the browser window is shown.
        /// </summary>
        public bool HasBrowserViewOpen { get; set; }
        /// <summary>
        /// Selects the URL scheme in DisplayTagItBrowserWindow: true formats the raw category name,
        /// false maps it through GetKnownCategory first and may return early.
        /// </summary>
        internal bool IsSweetsConstruction { get; set; }
        #endregion

        #region Commands


        #region TAG IT

        public ICommand AddProductTAGCommand
        {
            get
            {
                // The ?? assignment builds the RelayCommand once, so bindings receive the same
                // instance on every read.
                return this.mAddTag ?? (this.mAddTag = new RelayCommand(this.AddTagIt, this.CanAddTagIt));
            }
        }

        /// <summary>
        /// the always true filter to open browser
        /// </summary>
        public bool CanAddTagIt()
        {
            return true;
        }

        /// <summary>
        /// Display the TAG browser window
        /// </summary>
        /// <param name="param"></param>
        public void AddTagIt(object param)
        {
            // A null parameter does nothing at all; otherwise its string form becomes
            // SelectedMaterial.
            if (param != null)
            {
                SelectedMaterial = param.ToString();
                // The comparison is an exact, case-sensitive string match against FamilyName.
                if (SelectedMaterial.Equals(this.FamilyName))
                {
                    IsTaggingToMaterial = false;
                }
                else
                {
                    IsTaggingToMaterial = true;
                }
                // The web bridge reads the choice as the selected tagging item.
                SelectedTaggingItem = new Dialogs.TaggingItem { Name = SelectedMaterial, IsMaterial = IsTaggingToMaterial };
                // Blocks until the browser window closes, because that method shows it with
                // ShowDialog.
                this.DisplayTagItBrowserWindow();
            }
        }

        /// <summary>
        /// SET the selected material with the sweets url
        /// </summary>
        /// <param name="name"></param>
        /// <param name="url"></param>
        public void SetMaterialURL(string name, string url, string Manufacturer, string Model)
        {
            // Updates only the first row whose MaterialName equals name exactly, and the break
            // stops after that one row; when nothing matches, the list stays unchanged. Setting
            // MaterialURL also recolours that row's border and updates its HasURL.
            foreach (var mat in this.MaterialList.Where(mat => mat.MaterialName == name))
            {
                mat.MaterialURL = url;
                mat.MaterialManufacturer = Manufacturer;
                mat.MaterialModel = Model;
                break;
            }
        }

        /// <summary>
        /// GET Url from the selected material
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetMaterialURL(string name)
        {
            // Reads from the model rather than MaterialList: it returns the ProductUrl value of
            // the first non-paint material of the selected element whose Name equals name and that
            // has that parameter, and an empty string otherwise.
            var doc = mCommandData.Application.ActiveUIDocument.Document;
            foreach (var id in mFamilyInst.GetMaterialIds(false))
            {
                var m = doc.GetElement(id) as Material;
                if (m == null || m.Name != name) continue;
                var paraProductUrl = m.GetParameter(AlviRo.ProductUrl);
                if (paraProductUrl != null)
                {
                    return paraProductUrl.AsString();
                }
            }
            return string.Empty;
        }

        #endregion

        #endregion

        #region Methods
        /// <summary>
        /// Get Category Name and Family name to display in plugin title
        /// </summary>
        private void DispayPluginText()
        {
            // For a category named "Doors" and an element named "Single-Flush", this yields "Doors
            // Single-Flush".
            var str = mFamilyInst.Category.Name + " " + mFamilyInst.Name;
            this.FamilyName = str;
        }

        /// <summary>
        /// Function that displays the browser Window 
        /// </summary>
        public void DisplayTagItBrowserWindow()
        {
            // Both branches fill sweetsUrl and sweetsPostdataUrl from AlviRo format strings, with
            // the category text as the single argument.
            if (IsSweetsConstruction)
            {
                var apiurl = mFamilyInst.Category.Name;
                // UrlPathEncode escapes the category for use in a URL path; for example, a space
                // becomes %20.
                var encodedApiurl = System.Web.HttpUtility.UrlPathEncode(apiurl);
                string str = String.Format(AlviRo.SweetsConstructionUrl, encodedApiurl);
                sweetsUrl = new System.Uri(str);
                sweetsPostdataUrl = new System.Uri(String.Format(AlviRo.SweetsPostdataUrl, apiurl));
            }
            else
            {
                var apiurl = mFamilyInst.Category.Name.GetKnownCategory();
                // When GetKnownCategory yields null or empty, the method returns before any window
                // is created, so the click has no visible effect.
                if (string.IsNullOrEmpty(apiurl)) return;
                var encodedApiurl = System.Web.HttpUtility.UrlPathEncode(apiurl);
                sweetsUrl = new Uri(String.Format(AlviRo.SweetsSearchUrl, encodedApiurl));
                sweetsPostdataUrl = new Uri(String.Format(AlviRo.SweetsPostdataUrl, encodedApiurl));
            }
            var UiApp = mCommandData.Application;
            var url = GetMaterialURL(SelectedMaterial);
            // BrowserView receives the active document, the element and the search URL, and gets
            // this view model through ViewModelObject.
            var browserview = new BrowserView(UiApp.ActiveUIDocument, mFamilyInst, sweetsUrl, string.Empty)
            {
                SelectedMaterial = SelectedMaterial,
                ViewModelObject = this
            };
            // Caps the minimum height at 1000 units on tall screens and otherwise leaves 150 units
            // of margin: a 1080-high virtual screen gives 1000, exactly 1000 gives 850, and 900
            // gives 750.
            double h = SystemParameters.VirtualScreenHeight;
            if (h > 1000)
                h = 1000;
            else
                h = h - 150;
            var win = new Window
            {
                Name = "SweetsBrowser",
                Content = browserview,
                Title = "Sweets App ",
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                WindowStyle = WindowStyle.SingleBorderWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                MinHeight = h,
                SizeToContent = SizeToContent.Manual
            };
            win.Owner = Window.GetWindow(parentWindow);
            // The Closing handler has to be attached before ShowDialog, which does not return
            // until the window has closed.
            win.Closing += sweetBrowser_Closing;
            this.HasBrowserViewOpen = true;
            win.ShowDialog();
        }

        /// <summary>
        /// the event for the close of the seets browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sweetBrowser_Closing(object sender, CancelEventArgs e)
        {
            var window = sender as Window;
            if (window != null)
            {
                // Post data is sent whenever the window closes with DialogResult unset or false;
                // only a DialogResult of true skips the send.
                if (!(window.DialogResult.HasValue) || (!window.DialogResult.Value))
                {
                    AlviRo.SendPostData(mCommandData.Application.ActiveUIDocument);
                }
            }
        }

        /// <summary>
        /// Scrap the component to get all the materials to 
        /// </summary>
        /// <param name="element"></param>
        private void AddMaterialsFromComponent(Element element)
        {
            if (element == null) return;
            var doc = element.Document;
            // Each id that resolves to a Material adds one row, with the material's category as
            // MaterialLevel; ids of any other element kind are skipped.
            var matids = element.GetMaterialIds();
            foreach (var id in matids)
            {
                var mat = doc.GetElement(id) as Material;
                if (mat == null) continue;
                // A null name becomes an empty string, so the row never holds a null MaterialName.
                var name = mat.Name ?? string.Empty;
                var category = mat.GetMaterialCategory();
                // A null or empty url is replaced inside the MaterialURL setter by the not-set
                // message and a red border.
                var url = mat.GetSweetUrlValue();
                var manufacturer = mat.GetElementStrParamValue(AlviRo.MaterialManufacturer);
                var model = mat.GetElementStrParamValue(AlviRo.MaterialModel);
                this.MaterialList.Add(new RevitMaterial
                {
                    MaterialLevel = category,
                    MaterialName = name,
                    MaterialURL = url,
                    MaterialManufacturer = manufacturer,
                    MaterialModel = model
                });
            }
        }

        /// <summary>
        /// Adding floor materials 
        /// </summary>
        /// <param name="floor"></param>
        private void AddFloorComponents(Floor floor)
        {
            if (floor == null) return;
            var doc = floor.Document;
            // Walks the floor type's compound-structure layers in order, so a material used in two
            // layers yields two rows, each labelled with its layer function name, such as
            // Structure or Finish1.
            var cs = floor.FloorType.GetCompoundStructure();
            var layers = cs.GetLayers();
            foreach (var l in layers)
            {
                var mat = doc.GetElement(l.MaterialId) as Material;
                // A layer whose material id does not resolve to a Material, for example a layer
                // with no material assigned, adds no row.
                if (mat == null) continue;
                var url = mat.GetSweetUrlValue();
                var category = l.Function.ToString();
                var manufacturer = mat.GetElementStrParamValue(AlviRo.MaterialManufacturer);
                var model = mat.GetElementStrParamValue(AlviRo.MaterialModel);
                this.MaterialList.Add(new RevitMaterial
                {
                    MaterialLevel = category,
                    MaterialName = mat.Name,
                    MaterialURL = url,
                    MaterialManufacturer = manufacturer,
                    MaterialModel = model
                });
            }
        }

        /// <summary>
        /// Adding roof materials 
        /// </summary>
        /// <param name="roof"></param>
        private void AddRoofComponents(RoofBase roof)
        {
            if (roof == null) return;
            var doc = roof.Document;
            // Uses the same layer walk as AddFloorComponents, applied to the roof type's compound
            // structure.
            var cs = roof.RoofType.GetCompoundStructure();
            var layers = cs.GetLayers();
            foreach (var l in layers)
            {
                var mat = doc.GetElement(l.MaterialId) as Material;
                if (mat == null) continue;
                var url = mat.GetSweetUrlValue();
                var category = l.Function.ToString();
                var manufacturer = mat.GetElementStrParamValue(AlviRo.MaterialManufacturer);
                var model = mat.GetElementStrParamValue(AlviRo.MaterialModel);
                this.MaterialList.Add(new RevitMaterial
                {
                    MaterialLevel = category,
                    MaterialName = mat.Name,
                    MaterialURL = url,
                    MaterialManufacturer = manufacturer,
                    MaterialModel = model
                });
            }
        }

        /// <summary>
        /// Adds Wall materials 
        /// </summary>
        /// <param name="wall"></param>
        private void AddWallComponents(Wall wall)
        {
            if (wall == null) return;

            // Any wall with a CurtainGrid takes this path and returns, so its own material ids are
            // never read.
            var cg = wall.CurtainGrid;
            // Curtain walls list the materials of their mullions and panels instead.
            if (cg != null)
            {
                AddCurtainMullions(wall);
                AddCurtainPanels(wall);
                return;
            }

            var doc = wall.Document;
            // For other walls, each non-paint material id resolving to a Material adds one row,
            // and MaterialLevel holds the material name rather than a layer function.
            var materialIdList = wall.GetMaterialIds(false);

            foreach (var id in materialIdList)
            {
                var mat = doc.GetElement(id) as Material;
                if (mat == null) continue;
                var url = mat.GetSweetUrlValue();
                var name = mat.Name ?? "Material";
                var manufacturer = mat.GetElementStrParamValue(AlviRo.MaterialManufacturer);
                var model = mat.GetElementStrParamValue(AlviRo.MaterialModel);
                this.MaterialList.Add(new RevitMaterial
                {
                    MaterialLevel = name,
                    MaterialName = mat.Name,
                    MaterialURL = url,
                    MaterialManufacturer = manufacturer,
                    MaterialModel = model
                });
            }

        }

        /// <summary>
        /// Check for existing Mullions 
        /// </summary>
        /// <param name="mullion"></param>
        /// <param name="mList"></param>
        /// <returns></returns>
        private bool HasMullion(Mullion mullion, List<Mullion> mList)
        {
            // Compares Name only, so distinct mullion elements that share a name count as one; the
            // result is true if any entry matches.
            var retVal = false;
            foreach (var m in mList.Where(m => m.Name == mullion.Name))
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Adds Curtain wall mullion materials 
        /// </summary>
        /// <param name="wall"></param>
        private void AddCurtainMullions(Wall wall)
        {
            var cg = wall.CurtainGrid;
            if (cg == null) return;

            // Numbers the rows "Mullion 1", "Mullion 2" and so on. The counter advances for every
            // mullion that reaches the label, including ones the check below then skips.
            var mullionCount = 1;
            var doc = wall.Document;
            var mullionList = new List<Mullion>();
            var idSet = cg.GetMullionIds();
            foreach (var id in idSet)
            {
                if (!(doc.GetElement(id) is Mullion mullion)) continue;
                // Keeps one mullion per name, so the later loop visits each distinct name once.
                if (!(HasMullion(mullion, mullionList))) mullionList.Add(mullion);
            }

            foreach (var mulion in mullionList)
            {
                var symbol = mulion.Symbol;
                if (symbol == null) continue;
                // Reads the symbol's parameter named "Material"; a symbol without that parameter,
                // or whose value is not a Material, adds no row.
                var pMat = symbol.GetParameter("Material");
                if (pMat == null) continue;
                var mat = doc.GetElement(pMat.AsElementId()) as Material;
                if (mat == null) continue;
                var url = string.Empty;
                var pURL = mat.GetParameter(AlviRo.ProductUrl);
                if (pURL != null) url = pURL.AsString();
                var category = "Mullion " + mullionCount++;
                // A row is added only when no existing row's MaterialName equals this material's
                // name.
                if (MaterialList.Where(p => p.MaterialName == mat.Name).Count() <= 0)
                {
                    // The row is named "{family name}-{mullion name}" and carries no manufacturer
                    // or model values.
                    var fileName = $"{mulion.MullionType.Family.Name}-{mulion.Name}";
                    this.MaterialList.Add(new RevitMaterial
                    {
                        MaterialLevel = category,
                        MaterialName = fileName,
                        MaterialURL = url
                    });
                }
            }
        }

        /// <summary>
        /// Adds Curtain wall panel materials 
        /// </summary>
        /// <param name="wall"></param>
        private void AddCurtainPanels(Wall wall)
        {
            var cg = wall.CurtainGrid;
            if (cg == null) return;
            var doc = wall.Document;
            // matList and fileNameList are appended together, so equal indexes pair each material
            // with the family-type label it was first found under.
            var matList = new List<Material>();
            var fileNameList = new List<string>();
            var idSet = cg.GetPanelIds();
            foreach (var id in idSet)
            {
                if (!(doc.GetElement(id) is Panel panel)) continue;
                foreach (var mid in panel.GetMaterialIds(false))
                {
                    // A panel with no type or family is skipped, re-checked for each of its
                    // material ids.
                    if (panel.PanelType == null || panel.PanelType.Family == null) continue;
                    if (!(doc.GetElement(mid) is Material material)) continue;
                    var fileName = $"{panel.PanelType.Family.Name}-{panel.PanelType.Name}";
                    // Only the first material met for each family-type label is kept, so a panel
                    // type with glass and frame materials yields one row, for whichever id comes
                    // first.
                    if (fileNameList.Contains(fileName)) continue;
                    matList.Add(material);
                    fileNameList.Add(fileName);
                }
            }
            var mc = 0;
            foreach (var mat in matList)
            {
                var url = string.Empty;
                var pURL = mat.GetParameter(AlviRo.ProductUrl);
                if (pURL != null) url = pURL.AsString();
                // mc indexes fileNameList in step with matList, which is valid because both lists
                // grew one entry at a time in the loop above.
                var category = fileNameList[mc];
                var name = mat.Name;
                this.MaterialList.Add(new RevitMaterial
                {
                    MaterialLevel = category,
                    MaterialName = name,
                    MaterialURL = url
                });
                mc++;
            }
        }

        /// <summary>
        /// Adding item material
        /// </summary>
        /// <param name="famInst"></param>
        private void AddElementMaterial(Element famInst)
        {
            if (famInst == null) return;
            var doc = famInst.Document;
            // Builds the same per-id rows as AddMaterialsFromComponent; ParseSelectedElement uses
            // it for spatial elements and family instances.
            var matids = famInst.GetMaterialIds();
            foreach (var id in matids)
            {
                var mat = doc.GetElement(id) as Material;
                if (mat == null) continue;
                var name = mat.Name ?? string.Empty;
                var category = mat.GetMaterialCategory();
                var url = mat.GetSweetUrlValue();
                var manufacturer = mat.GetElementStrParamValue(AlviRo.MaterialManufacturer);
                var model = mat.GetElementStrParamValue(AlviRo.MaterialModel);
                this.MaterialList.Add(new RevitMaterial
                {
                    MaterialLevel = category,
                    MaterialName = name,
                    MaterialURL = url,
                    MaterialManufacturer = manufacturer,
                    MaterialModel = model
                });
            }
        }
        #endregion
    }
}
