/*
 * View model for a dialog that shows a selected Revit element's family and its types. For the
 * chosen type, it also lists the element, its materials and its nested items as tagging rows with
 * manufacturer, model, URL and quantity. Constructing it parses the element into FamilyDefs.
 * Setting CurrentFamilyType clears and refills the parent and nested type-def lists and both grid
 * sources, then refreshes the grids in the parent window. Tag commands map a grid row back to an
 * element and open a modal browser window, while clear commands pass that element to
 * TaggingWebBridge. Creating a type duplicates the current type in a transaction and parses the
 * element again.
 */
#region Namespaces

#region System namespaces
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Input;
#endregion

#region Windows namespaces
using System.Windows.Controls;
#endregion

#region PresentationFramework namespaces
#endregion

#region Sweets base code namespaces
using RalmeNo.BrowserHelper;
using RalmeNo.Utilities;
using MelnoRo;
#endregion

#region Revit API namespaces
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.ApplicationServices;
#endregion
#endregion

namespace RalmeNo.Dialogs
{
    public partial class ProductTAGEditorVM : ViewModelBase
    {
        #region class variables
        /// <summary>
        /// Each command is built lazily by its getter and cached here, so a command property
        /// returns the same RelayCommand instance on every read.
        /// </summary>
        private RelayCommand _tagCmd;
        private RelayCommand _tagClearCmd;
        private RelayCommand _tagNestedItemCmd;
        private RelayCommand _tagClearNestedItemCmd;
        private RelayCommand _createNewTypeCmd;

        /// <summary>
        /// _selElement is the element the dialog opened on, and every re-parse starts from it.
        /// _taggingElement starts equal to it, but the tag and clear commands move it to the first
        /// element of a row's type. It is the element handed to the browser window, the web bridge
        /// and type creation.
        /// </summary>
        private Element _selElement;
        private Element _taggingElement;
        private System.Windows.Window _parentWindow;

        /// <summary>
        /// All families offered in the family picker, and the types of the current family offered
        /// in the type picker.
        /// </summary>
        private List<FamilyDef> _familyDefs;
        private List<FamilyTypeDef> _familyTypeDefs;
        /// <summary>
        /// Both lists are rebuilt by UpdateTaggingItemList for the current type. The parent list
        /// holds the element's own entry plus its material entries. The nested list holds
        /// sub-components, curtain mullions and panels, stacked wall members, sweep profiles and
        /// their materials. Each grid row is built from one entry, and the command handlers map a
        /// row name back to its entry by name.
        /// </summary>
        private List<FamilyTypeDef> _familyTypeDefsForParentItem;
        private List<FamilyTypeDef> _familyTypeDefsForNestedItem;

        private FamilyDef _currentFamilyDef;
        private FamilyTypeDef _currentFamilyTypeDef;
        private List<TaggingItem> _taggingItemGridSrc;
        private List<TaggingItem> _sharedFamilyGridSrc;

        private bool _hasSharedFamilies;
        private string _newTypeName;
        /// <summary>
        /// _isReplaceType comes from the create-type dialog; when true, the new type is assigned to
        /// every element of the current type. _isSystemFamily is true whenever the selected element
        /// is not a FamilyInstance, and it picks between duplicating a host type and duplicating a
        /// family symbol.
        /// </summary>
        private bool _isReplaceType;
        private bool _isSystemFamily;
        private string _searchKeyword;
        /// <summary>
        /// These prefixes go in front of material names when material entries are keyed, so the
        /// same material can have a normal entry and a paint entry side by side, e.g. "Material
        /// Oak" and "Material-As Paint-Oak". Grid rows show the bare name, which FindTypeDefForRow
        /// prefixes again.
        /// </summary>
        private readonly string MATERIAL = "Material ";
        private readonly string MATERIALASPAINT = "Material-As Paint-";

        private TaggingItem _selectedTagItem;
        private Uri sweetsUrl;
        private Uri sweetsPostdataUrl;
        /// <summary>
        /// Static, so it is shared by every instance; each constructor call replaces it. CachedDoc
        /// and the other static accessors read through whichever application was stored last.
        /// </summary>
        private static UIApplication _cachedUiApp;

        #endregion

        #region constructors
        /// <summary>
        /// Order matters here. The lists are created and _parentWindow is set before
        /// ParseSelectedElement runs, because parsing sets CurrentFamilyType, whose setter clears
        /// these lists and refreshes grids in the parent window. With the empty-string default,
        /// _searchKeyword stays null and DisplayTagItBrowserWindow uses the category search URL.
        /// </summary>
        public ProductTAGEditorVM(ExternalCommandData commandData, Element selectedElement, System.Windows.Window parentWnd, string searchKeyword = "")
        {
            _cachedUiApp = commandData.Application;
            _selElement = selectedElement;
            _taggingElement = _selElement;
            _parentWindow = parentWnd;

            TaggingItemGridSrc = new List<TaggingItem>();
            SharedFamiliesGridSrc = new List<TaggingItem>();
            _familyTypeDefsForParentItem = new List<FamilyTypeDef>();
            _familyTypeDefsForNestedItem = new List<FamilyTypeDef>();
            _newTypeName = string.Empty;

            if (!string.IsNullOrEmpty(searchKeyword))
            {
                _searchKeyword = searchKeyword;
            }

            // Any element that is not a FamilyInstance counts as a system family. Mullions and
            // curtain panels are FamilyInstances, so they take the loadable-family path in
            // CreateNewType.
            FamilyInstance famInst = selectedElement as FamilyInstance;
            if (famInst != null)
            {
                _isSystemFamily = false;
            }
            else
            {
                _isSystemFamily = true;
            }

            ParseSelectedElement(_selElement);
        }
        /// <summary>
        /// Same setup and ordering as the constructor above, but it takes the UIApplication
        /// directly instead of reading it from ExternalCommandData.
        /// </summary>
        public ProductTAGEditorVM(UIApplication uiApp, Element selectedElement, System.Windows.Window parentWnd, string searchKeyword = "")
        {
            _cachedUiApp = uiApp;
            _selElement = selectedElement;
            _taggingElement = _selElement;
            _parentWindow = parentWnd;

            TaggingItemGridSrc = new List<TaggingItem>();
            SharedFamiliesGridSrc = new List<TaggingItem>();
            _familyTypeDefsForParentItem = new List<FamilyTypeDef>();
            _familyTypeDefsForNestedItem = new List<FamilyTypeDef>();
            _newTypeName = string.Empty;

            if (!string.IsNullOrEmpty(searchKeyword))
            {
                _searchKeyword = searchKeyword;
            }

            FamilyInstance famInst = selectedElement as FamilyInstance;
            if (famInst != null)
            {
                _isSystemFamily = false;
            }
            else
            {
                _isSystemFamily = true;
            }

            ParseSelectedElement(_selElement);
        }
        #endregion

        #region properties
        /// <summary>
        /// FamilyDefs raises no change notification; ParseSelectedElement assigns it before setting
        /// CurrentFamily, so the family picker reads the new list when CurrentFamily changes.
        /// </summary>
        public List<FamilyDef> FamilyDefs
        {
            get
            {
                return _familyDefs;
            }
            set
            {
                _familyDefs = value;
            }
        }

        public List<FamilyTypeDef> FamilyTypeDefs
        {
            get
            {
                return _familyTypeDefs;
            }
            set
            {
                _familyTypeDefs = value;
                OnPropertyChanged("FamilyTypeDefs");
            }
        }
        public List<FamilyTypeDef> FamilyTypeDefsForParentItem
        {
            get
            {
                return _familyTypeDefsForParentItem;
            }
            set
            {
                _familyTypeDefsForParentItem = value;
                OnPropertyChanged("FamilyTypeDefsForParentItem");
            }
        }
        public List<FamilyTypeDef> FamilyTypeDefsForNestedItem
        {
            get
            {
                return _familyTypeDefsForNestedItem;
            }
            set
            {
                _familyTypeDefsForNestedItem = value;
                OnPropertyChanged("FamilyTypeDefsForNestedItem");
            }
        }

        /// <summary>
        /// Setting CurrentFamily also calls UpdateCurrentFamilyType. Once a type has been chosen,
        /// that call switches the type picker to the new family's first type and thereby rebuilds
        /// the grids.
        /// </summary>
        public FamilyDef CurrentFamily
        {
            get
            {
                return _currentFamilyDef;
            }
            set
            {
                _currentFamilyDef = value;
                OnPropertyChanged("CurrentFamily");
                UpdateCurrentFamilyType();
            }
        }
        /// <summary>
        /// This setter drives the whole grid rebuild. UpdateTaggingItemList clears the parent and
        /// nested lists and both grid sources, then fills them from the first element of the new
        /// type. Assigning null only raises the notification and leaves the grids as they are.
        /// </summary>
        public FamilyTypeDef CurrentFamilyType
        {
            get
            {
                return _currentFamilyTypeDef;
            }
            set
            {
                _currentFamilyTypeDef = value;
                OnPropertyChanged("CurrentFamilyType");
                UpdateTaggingItemList(_currentFamilyTypeDef);
            }
        }

        /// <summary>
        /// The grid lists are later cleared and refilled in place, which raises no notification of
        /// its own, so RefreshProductTAGEditor refreshes the data grids explicitly.
        /// </summary>
        public List<TaggingItem> TaggingItemGridSrc
        {
            get
            {
                return _taggingItemGridSrc;
            }
            set
            {
                _taggingItemGridSrc = value;
                OnPropertyChanged("TaggingItemGridSrc");
            }
        }
        public List<TaggingItem> SharedFamiliesGridSrc
        {
            get
            {
                return _sharedFamilyGridSrc;
            }
            set
            {
                _sharedFamilyGridSrc = value;
                OnPropertyChanged("SharedFamiliesGridSrc");
            }
        }
        public bool HasBrowserViewOpen { get; set; }

        /// <summary>
        /// Holds the row chosen by the last tag or clear command; UpdateSelectedTaggingItem writes
        /// browser results into it, and FindTypeDefForRow reads its material flags.
        /// </summary>
        public override TaggingItem SelectedTaggingItem { get; set; }

        public bool HasSharedFamilies
        {
            get
            {
                return _hasSharedFamilies;
            }
            set
            {
                _hasSharedFamilies = value;
                OnPropertyChanged("HasSharedFamilies");
            }
        }
        /// <summary>
        /// Passed as the last argument of TaggingWebBridge.TagElements. Both clear commands set it
        /// to true, and nothing in this class sets it back to false.
        /// </summary>
        public bool DeletePropFeilds { get; set; }
        public static UIApplication CachedUiApp
        {
            get
            {
                return _cachedUiApp;
            }
        }
        /// <summary>
        /// CachedApp and CachedDoc read through CachedUiApp on each call. CachedDoc therefore
        /// follows whichever document is active at that moment, which can differ from the selected
        /// element's own Document.
        /// </summary>
        public static Autodesk.Revit.ApplicationServices.Application CachedApp
        {
            get
            {
                return CachedUiApp.Application;
            }
        }

        public static Autodesk.Revit.DB.Document CachedDoc
        {
            get
            {
                return CachedUiApp.ActiveUIDocument.Document;
            }
        }
        #endregion

        #region commands
        /// <summary>
        /// CanAddTagIt always returns true, so the command is always enabled.
        /// </summary>
        public ICommand AddProductTAGCommand
        {
            get
            {
                if (_tagCmd == null)
                {
                    return _tagCmd = new RelayCommand(param => this.AddTagIt(param), () => this.CanAddTagIt());
                }
                return _tagCmd;
            }
        }
        public bool CanAddTagIt()
        {
            return true;
        }
        /// <summary>
        /// The parameter is a row name from the parent grid. The first row with an equal Name
        /// becomes SelectedTaggingItem, and the matching entry in FamilyTypeDefsForParentItem is
        /// found; for a material row, the code steps to the entry of the element that owns the
        /// material. The first element of that entry becomes _taggingElement, which
        /// DisplayTagItBrowserWindow uses for the category and the browser. With a null parameter
        /// nothing happens.
        /// </summary>
        public void AddTagIt(object param)
        {
            if (param != null)
            {
                string strParam = param.ToString();
                for (int cnt = 0; cnt < TaggingItemGridSrc.Count; cnt++)
                {
                    if (TaggingItemGridSrc[cnt].Name.Equals(strParam))
                    {
                        SelectedTaggingItem = TaggingItemGridSrc[cnt];
                        break;
                    }
                }
                if (SelectedTaggingItem == null)
                {
                    return;
                }

                FamilyTypeDef curTypeDef = FindTypeDefForRow(FamilyTypeDefsForParentItem, strParam);
                if (SelectedTaggingItem.IsMaterial && curTypeDef != null)
                {
                    string parentName = curTypeDef.ParentTypeDef.TypeName;
                    curTypeDef = FamilyTypeDefsForParentItem.FirstOrDefault(t => t.TypeName.Equals(parentName));
                }

                // If no entry matches, or the entry has no elements, _taggingElement keeps its
                // previous value, which starts as the selected element.
                if (curTypeDef != null && curTypeDef.ElementsInType.Any())
                {
                    _taggingElement = curTypeDef.ElementsInType[0];
                }

                DisplayTagItBrowserWindow();
            }
        }

        /// <summary>
        /// The type def of the selected grid row. Material rows show the bare material name, while
        /// the type defs of materials carry the "Material " or "Material-As Paint-" prefix.
        /// </summary>
        private FamilyTypeDef FindTypeDefForRow(List<FamilyTypeDef> typeDefs, string rowName)
        {
            // The material flags come from SelectedTaggingItem, so callers must set it first.
            // Example: a paint row named "Oak" is looked up as "Material-As Paint-Oak". If that
            // entry is missing, as for the bare-named material entries that stairs, railings and
            // wall sweeps create, the bare name "Oak" is tried next. Non-material rows are always
            // looked up by their bare name.
            if (SelectedTaggingItem.IsMaterial)
            {
                string typeDefName = (SelectedTaggingItem.IsPaintMaterial ? MATERIALASPAINT : MATERIAL) + rowName;
                FamilyTypeDef materialTypeDef = typeDefs.FirstOrDefault(t => t.TypeName.Equals(typeDefName));
                if (materialTypeDef != null)
                {
                    return materialTypeDef;
                }
            }
            return typeDefs.FirstOrDefault(t => t.TypeName.Equals(rowName));
        }

        public ICommand ClearProductTAGCommand
        {
            get
            {
                if (_tagClearCmd == null)
                {
                    return _tagClearCmd = new RelayCommand(param => this.ClearTag(param), () => this.CanClearTag());
                }
                return _tagClearCmd;
            }
        }
        public bool CanClearTag()
        {
            return true;
        }
        /// <summary>
        /// Resolves the row the same way as AddTagIt. It then calls TaggingWebBridge.TagElements on
        /// _taggingElement with six empty strings, false and DeletePropFeilds, which is true here.
        /// DeletePropFeilds is set before the null check, so it is true afterwards even when param
        /// is null.
        /// </summary>
        public void ClearTag(object param)
        {
            DeletePropFeilds = true;
            if (param != null)
            {
                string strParam = param.ToString();
                for (int cnt = 0; cnt < TaggingItemGridSrc.Count; cnt++)
                {
                    if (TaggingItemGridSrc[cnt].Name.Equals(strParam))
                    {
                        SelectedTaggingItem = TaggingItemGridSrc[cnt];
                        break;
                    }
                }
                if (SelectedTaggingItem == null)
                {
                    return;
                }

                FamilyTypeDef curTypeDef = FindTypeDefForRow(FamilyTypeDefsForParentItem, strParam);
                if (SelectedTaggingItem.IsMaterial && curTypeDef != null)
                {
                    string parentName = curTypeDef.ParentTypeDef.TypeName;
                    curTypeDef = FamilyTypeDefsForParentItem.FirstOrDefault(t => t.TypeName.Equals(parentName));
                }

                if (curTypeDef != null && curTypeDef.ElementsInType.Any())
                {
                    _taggingElement = curTypeDef.ElementsInType[0];
                }

                TaggingWebBridge taggingBridge = new TaggingWebBridge(CachedUiApp.ActiveUIDocument, _taggingElement, this);
                taggingBridge.TagElements(CachedDoc, "", "", "", "", "", "", _taggingElement, false, DeletePropFeilds);
            }
        }

        public ICommand TaggingNestedItemCommand
        {
            get
            {
                if (_tagNestedItemCmd == null)
                {
                    return _tagNestedItemCmd = new RelayCommand(param => this.AddTagToSharedFamilies(param), () => this.CanTaggingNestedItem());
                }
                return _tagNestedItemCmd;
            }
        }
        public bool CanTaggingNestedItem()
        {
            return true;
        }

        /// <summary>
        /// Same row resolution as AddTagIt, but against the nested grid and
        /// FamilyTypeDefsForNestedItem, so a nested component, or the component that uses a
        /// material row, is sent to the browser window.
        /// </summary>
        public void AddTagToSharedFamilies(object param)
        {
            if (param != null)
            {
                string strParam = param.ToString();
                for (int cnt = 0; cnt < SharedFamiliesGridSrc.Count; cnt++)
                {
                    if (SharedFamiliesGridSrc[cnt].Name.Equals(strParam))
                    {
                        SelectedTaggingItem = SharedFamiliesGridSrc[cnt];
                        break;
                    }
                }
                if (SelectedTaggingItem == null)
                {
                    return;
                }

                FamilyTypeDef curTypeDef = FindTypeDefForRow(FamilyTypeDefsForNestedItem, strParam);
                if (SelectedTaggingItem.IsMaterial && curTypeDef != null)
                {
                    // The owning entry is looked up by name in the nested list. When the owner is
                    // not itself in that list, as for sweep materials whose parent is the current
                    // type, no name matches. curTypeDef then becomes null and _taggingElement
                    // keeps its previous value.
                    string parentName = curTypeDef.ParentTypeDef.TypeName;
                    curTypeDef = FamilyTypeDefsForNestedItem.FirstOrDefault(t => t.TypeName.Equals(parentName));
                }

                if (curTypeDef != null && curTypeDef.ElementsInType.Any())
                {
                    _taggingElement = curTypeDef.ElementsInType[0];
                }
                DisplayTagItBrowserWindow();
            }
        }

        public ICommand ClearNestedProductTAGCommand
        {
            get
            {
                if (_tagClearNestedItemCmd == null)
                {
                    return _tagClearNestedItemCmd = new RelayCommand(param => this.ClearNestedTag(param), () => this.CanClearNestedTag());
                }
                return _tagClearNestedItemCmd;
            }
        }
        public bool CanClearNestedTag()
        {
            return true;
        }
        /// <summary>
        /// Unlike the other handlers, a material row here takes ParentTypeDef directly instead of
        /// looking it up by name, so the owner is used even when it is not in the nested list. The
        /// bridge call is the same as in ClearTag.
        /// </summary>
        public void ClearNestedTag(object param)
        {
            DeletePropFeilds = true;
            if (param != null)
            {
                string strParam = param.ToString();
                for (int cnt = 0; cnt < SharedFamiliesGridSrc.Count; cnt++)
                {
                    if (SharedFamiliesGridSrc[cnt].Name.Equals(strParam))
                    {
                        SelectedTaggingItem = SharedFamiliesGridSrc[cnt];
                        break;
                    }
                }
                if (SelectedTaggingItem == null)
                {
                    return;
                }

                FamilyTypeDef curTypeDef = FindTypeDefForRow(FamilyTypeDefsForNestedItem, strParam);
                if (SelectedTaggingItem.IsMaterial && curTypeDef != null)
                {
                    curTypeDef = curTypeDef.ParentTypeDef;
                }
                if (curTypeDef != null && curTypeDef.ElementsInType.Any())
                {
                    _taggingElement = curTypeDef.ElementsInType[0];
                }

                TaggingWebBridge taggingBridge = new TaggingWebBridge(CachedUiApp.ActiveUIDocument, _taggingElement, this);
                taggingBridge.TagElements(CachedDoc, "", "", "", "", "", "", _taggingElement, false, DeletePropFeilds);
            }
        }

        public ICommand CreateNewTypeCommand
        {
            get
            {
                if (_createNewTypeCmd == null)
                {
                    return _createNewTypeCmd = new RelayCommand(param => this.CreateNewType(param), () => this.CanCreateNewType());
                }
                return _createNewTypeCmd;
            }
        }
        public bool CanCreateNewType()
        {
            return true;
        }
        /// <summary>
        /// DisplayCreateNewTypeWindow sets _newTypeName and _isReplaceType, and an empty name ends
        /// the command. A name already used by a type of the current family (exact, case-sensitive
        /// comparison) shows a message instead. Otherwise the Family is found by name and its
        /// symbol by the current type name. System families duplicate their host type and loadable
        /// families duplicate the symbol; then the element is parsed again so the pickers and grids
        /// include the new type.
        /// </summary>
        public void CreateNewType(object param)
        {
            DisplayCreateNewTypeWindow();
            if (!string.IsNullOrEmpty(_newTypeName))
            {
                FamilyTypeDef curNewFamTypeDef = CurrentFamily.Types.FirstOrDefault(famTypeDef => famTypeDef.TypeName == _newTypeName);
                if (curNewFamTypeDef == null)
                {
                    if (!string.IsNullOrEmpty(CurrentFamilyType.TypeName))
                    {
                        // For system families the symbol found here is not used; the system path
                        // works from _taggingElement instead.
                        Autodesk.Revit.DB.Family curFam = AlviRo.FindElementByName(CachedDoc, typeof(Family), CurrentFamily.FamilyName) as Family;
                        FamilySymbol curFamType = AlviRo.GetFamilySymbol(curFam, CurrentFamilyType.TypeName);
                        // System families have no family symbol; their type is duplicated below.
                        if (curFamType == null && !_isSystemFamily)
                        {
                            string message = string.Format("Cannot get the current family Type, {0}.", CurrentFamilyType.TypeName);
                            TaskDialog.Show("No current FamilySymbol", message);
                            return;
                        }
                        if (_isSystemFamily)
                        {
                            UpdateSystemFamilyType(_taggingElement);
                        }
                        else
                        {
                            CreateAndApplyTypeToFamilyInstance(curFamType);
                        }

                        ParseSelectedElement(_selElement);
                    }
                }
                else
                {
                    string message = string.Format("Family Type, {0} already exists. Please specify different type name.", _newTypeName);
                    TaskDialog.Show("Family Type exists", message);
                }
            }
        }
        #endregion

        #region class methods
        #region element parsing methods
        /// <summary>
        /// Runs from the CurrentFamily setter. While no type has been chosen, as during the first
        /// parse, it does nothing. Otherwise FamilyTypeDefs becomes the new family's list and its
        /// first type is selected, which rebuilds the grids. ParseSelectedElement then sets the
        /// element's own type straight after, which rebuilds them again.
        /// </summary>
        private void UpdateCurrentFamilyType()
        {
            if (CurrentFamilyType == null)
            {
                return;
            }

            if (CurrentFamily != null)
            {
                FamilyTypeDefs = CurrentFamily.Types;
                CurrentFamilyType = CurrentFamily.Types[0];
            }
        }

        /// <summary>
        /// Builds FamilyDefs for the element's category and selects the element's family and type.
        /// The supported-system-family branch covers host objects, stairs, railings, mullions and
        /// panels, and returns at its end on every path; plain family instances fall through to the
        /// last block. _familyTypeDefs is assigned through the field, with no notification, before
        /// CurrentFamilyType is set, and that setter fills the grids.
        /// </summary>
        private void ParseSelectedElement(Element element)
        {
            if (element == null)
            {
                return;
            }

            Autodesk.Revit.DB.Document doc = element.Document;
            if (AlviRo.IsSupportedSystemFamily(element))
            {
                ElementId elemTypeId = element.GetTypeId();
                ElementType elemType = doc.GetElement(elemTypeId) as ElementType;
                if (elemType != null)
                {
                    if (element is HostObject)
                    {
                        // Every element type of the host's category is listed. The family is
                        // matched by the name AlviRo.GetFamilyName gives for the element type, and
                        // the type by the element type's Name.
                        FamilyDefs = CreateFamilyDefsForSystemFamily<ElementType>(elemType);
                        CurrentFamily = FamilyDefs.FirstOrDefault(f => f.FamilyName.Equals(AlviRo.GetFamilyName(elemType)));
                        if (CurrentFamily != null)
                        {
                            _familyTypeDefs = CurrentFamily.Types;
                            CurrentFamilyType = CurrentFamily.Types.FirstOrDefault(t => t.TypeName.Equals(elemType.Name));
                            return;
                        }
                    }
                    else
                    {
                        Autodesk.Revit.DB.Architecture.Stairs stairs = element as Autodesk.Revit.DB.Architecture.Stairs;
                        if (stairs != null)
                        {
                            ElementId stairsTypeId = stairs.GetTypeId();
                            Autodesk.Revit.DB.Architecture.StairsType stairsType = doc.GetElement(stairsTypeId) as Autodesk.Revit.DB.Architecture.StairsType;
                            FamilyDefs = CreateFamilyDefsForSystemElement<Autodesk.Revit.DB.Architecture.StairsType>(stairsType);
                            CurrentFamily = FamilyDefs.FirstOrDefault(f => f.FamilyName.Equals(AlviRo.GetFamilyName(elemType)));
                            if (CurrentFamily != null)
                            {
                                _familyTypeDefs = CurrentFamily.Types;
                                CurrentFamilyType = CurrentFamily.Types.FirstOrDefault(t => t.TypeName.Equals(elemType.Name));
                            }
                        }

                        Autodesk.Revit.DB.Architecture.Railing railing = element as Autodesk.Revit.DB.Architecture.Railing;
                        if (railing != null)
                        {
                            ElementId railingTypeId = railing.GetTypeId();
                            Autodesk.Revit.DB.Architecture.RailingType railingType = doc.GetElement(railingTypeId) as Autodesk.Revit.DB.Architecture.RailingType;
                            FamilyDefs = CreateFamilyDefsForSystemElement<Autodesk.Revit.DB.Architecture.RailingType>(railingType);
                            CurrentFamily = FamilyDefs.FirstOrDefault(f => f.FamilyName.Equals(AlviRo.GetFamilyName(elemType)));
                            if (CurrentFamily != null)
                            {
                                _familyTypeDefs = CurrentFamily.Types;
                                CurrentFamilyType = CurrentFamily.Types.FirstOrDefault(t => t.TypeName.Equals(elemType.Name));
                            }
                        }

                        // Mullions and panels are FamilyInstances, so their families are built the
                        // same way as loadable families, matched by the symbol's family name and
                        // the symbol's name.
                        if (element is Autodesk.Revit.DB.Mullion || element is Autodesk.Revit.DB.Panel)
                        {
                            FamilyInstance famInst = (FamilyInstance)element;
                            FamilyDefs = CreateFamilyDefsForFamilyInstance(famInst);
                            CurrentFamily = FamilyDefs.FirstOrDefault(f => f.FamilyName.Equals(famInst.Symbol.Family.Name));
                            if (CurrentFamily != null)
                            {
                                _familyTypeDefs = CurrentFamily.Types;
                                CurrentFamilyType = CurrentFamily.Types.FirstOrDefault(t => t.TypeName.Equals(famInst.Symbol.Name));
                            }
                        }
                    }
                }
                return;
            }

            FamilyInstance fInst = element as FamilyInstance;
            if (fInst != null)
            {
                FamilyDefs = CreateFamilyDefsForFamilyInstance(fInst);
                CurrentFamily = FamilyDefs.FirstOrDefault(f => f.FamilyName.Equals(fInst.Symbol.Family.Name));
                if (CurrentFamily != null)
                {
                    _familyTypeDefs = CurrentFamily.Types;
                    CurrentFamilyType = CurrentFamily.Types.FirstOrDefault(t => t.TypeName.Equals(fInst.Symbol.Name));
                }
            }
        }

        /// <summary>
        /// Groups every ElementType of the type's built-in category into FamilyDefs keyed by the
        /// name AlviRo.GetFamilyName returns, with one FamilyTypeDef per distinct type name. Types
        /// within a family are sorted by name, and families are sorted when there is more than one.
        /// Example: types "B" and "A" of family "W", plus "C" of family "F", give [F: C] followed
        /// by [W: A, B].
        /// </summary>
        private List<FamilyDef> CreateFamilyDefsForSystemFamily<T>(T type) where T : ElementType
        {
            List<FamilyDef> famDefs = new List<FamilyDef>();

            Autodesk.Revit.DB.Document curDoc = type.Document;
            BuiltInCategory builtInCat = (BuiltInCategory)type.Category.Id.IntegerValue;
            List<ElementType> elemTypes = new FilteredElementCollector(curDoc)
                .OfCategory(builtInCat)
                .OfClass(typeof(ElementType))
                .Cast<ElementType>()
                .ToList();
            // The first type with a given name in a family wins; later types with the same name in
            // that family are skipped.
            foreach (T elemT in elemTypes)
            {
                FamilyDef curFamilyDef = famDefs.FirstOrDefault(f => f.FamilyName.Equals(AlviRo.GetFamilyName(elemT)));
                if (curFamilyDef == null)
                {
                    curFamilyDef = new FamilyDef()
                    {
                        FamilyName = AlviRo.GetFamilyName(elemT),
                        Types = new List<FamilyTypeDef>()
                    };
                    famDefs.Add(curFamilyDef);
                }
                List<FamilyTypeDef> famTypeDefs = curFamilyDef.Types;
                FamilyTypeDef curFamTypeDef = famTypeDefs.FirstOrDefault(fType => fType.TypeName.Equals(elemT.Name));
                if (curFamTypeDef == null)
                {
                    curFamTypeDef = new FamilyTypeDef()
                    {
                        TypeName = elemT.Name,
                        ElementsInType = AlviRo.GetSysFamElementsInType<T>(elemT)
                    };
                    curFamilyDef.Types.Add(curFamTypeDef);
                }
            }

            foreach (FamilyDef famDef in famDefs)
            {
                List<FamilyTypeDef> types = famDef.Types;
                famDef.Types = types.OrderBy(t => t.TypeName).ToList();
            }
            if (famDefs.Count > 1)
            {
                famDefs = famDefs.OrderBy(f => f.FamilyName).ToList();
            }
            return famDefs;
        }
        /// <summary>
        /// Lists every element type whose category name matches the stairs or railing type's
        /// category, grouped by family name with one entry per type name, and sorted like
        /// CreateFamilyDefsForSystemFamily. A null argument, or a type that is neither StairsType
        /// nor RailingType, gives an empty list.
        /// </summary>
        private List<FamilyDef> CreateFamilyDefsForSystemElement<T>(T elemType) where T : ElementType
        {
            List<FamilyDef> famDefs = new List<FamilyDef>();
            if (elemType == null || (!(elemType is Autodesk.Revit.DB.Architecture.StairsType)
                && (!(elemType is Autodesk.Revit.DB.Architecture.RailingType))))
            {
                return famDefs;
            }

            Autodesk.Revit.DB.Document curDoc = elemType.Document;
            // Element types are collected from CachedDoc, while the instances of each type are
            // collected from the passed type's own document.
            List<ElementType> ctlgStairRailingTypes = new FilteredElementCollector(CachedDoc)
                .OfClass(typeof(ElementType))
                .Cast<ElementType>()
                .Where(e => e.Category != null)
                .Where(e => e.Category.Name.Equals(elemType.Category.Name))
                .ToList();
            foreach (ElementType e in ctlgStairRailingTypes)
            {
                string famName = AlviRo.GetFamilyName(e);
                string typeName = e.Name;
                FamilyDef curFamDef = famDefs.FirstOrDefault(f => f.FamilyName.Equals(famName));
                if (curFamDef == null)
                {
                    curFamDef = new FamilyDef()
                    {
                        FamilyName = famName,
                        Types = new List<FamilyTypeDef>()
                    };
                    famDefs.Add(curFamDef);
                }
                List<FamilyTypeDef> famTypeDefs = curFamDef.Types;
                BuiltInCategory builtInCat = (BuiltInCategory)e.Category.Id.IntegerValue;
                // A type's instances are all elements of its category whose type id equals the
                // type's id, compared as integer values.
                List<Element> elemsInType = new FilteredElementCollector(curDoc)
                    .OfCategory(builtInCat)
                    .Where(elem => elem.GetTypeId().IntegerValue == e.Id.IntegerValue)
                    .ToList();
                FamilyTypeDef curFamTypeDef = famTypeDefs.FirstOrDefault(fType => fType.TypeName.Equals(typeName));
                if (curFamTypeDef == null)
                {
                    curFamTypeDef = new FamilyTypeDef()
                    {
                        TypeName = typeName,
                        ElementsInType = elemsInType
                    };
                    curFamDef.Types.Add(curFamTypeDef);
                }
            }

            foreach (FamilyDef famDef in famDefs)
            {
                List<FamilyTypeDef> types = famDef.Types;
                famDef.Types = types.OrderBy(t => t.TypeName).ToList();
            }
            if (famDefs.Count > 1)
            {
                famDefs = famDefs.OrderBy(f => f.FamilyName).ToList();
            }

            return famDefs;
        }
        /// <summary>
        /// Lists the families that AlviRo.GetFamiliesInCategory returns for the instance's family.
        /// Each family gets one FamilyTypeDef per symbol name, holding the instances
        /// AlviRo.GetFamilyInstanceInType returns for that symbol. Sorting matches the
        /// system-family builders. A null element or a non-FamilyInstance gives an empty list.
        /// </summary>
        private List<FamilyDef> CreateFamilyDefsForFamilyInstance(Element element)
        {
            List<FamilyDef> famDefs = new List<FamilyDef>();
            if (element == null)
            {
                return famDefs;
            }

            FamilyInstance famInst = element as FamilyInstance;
            if (famInst == null)
            {
                return famDefs;
            }

            FamilySymbol famSym = famInst.Symbol;
            Autodesk.Revit.DB.Family fam = famSym.Family;
            if (fam != null)
            {
                List<Element> famsInCat = AlviRo.GetFamiliesInCategory(fam);
                if (famsInCat.Any())
                {
                    foreach (Autodesk.Revit.DB.Family family in famsInCat)
                    {
                        FamilyDef curFamilyDef = famDefs.FirstOrDefault(f => f.FamilyName.Equals(family.Name));
                        if (curFamilyDef == null)
                        {
                            curFamilyDef = new FamilyDef()
                            {
                                FamilyName = family.Name,
                                Types = new List<FamilyTypeDef>()
                            };
                            famDefs.Add(curFamilyDef);
                        }
                        List<FamilyTypeDef> famTypeDefs = curFamilyDef.Types;
                        List<FamilySymbol> familySymbols = AlviRo.GetFamilySymbols(family);
                        foreach (FamilySymbol famSym1 in familySymbols)
                        {
                            FamilyTypeDef curFamTypeDef = famTypeDefs.FirstOrDefault(fType => fType.TypeName.Equals(famSym1.Name));
                            if (curFamTypeDef == null)
                            {
                                curFamTypeDef = new FamilyTypeDef()
                                {
                                    TypeName = famSym1.Name,
                                    ElementsInType = AlviRo.GetFamilyInstanceInType(famSym1)
                                };
                                famTypeDefs.Add(curFamTypeDef);
                            }
                        }
                    }
                }
            }
            foreach (FamilyDef famDef in famDefs)
            {
                List<FamilyTypeDef> types = famDef.Types;
                famDef.Types = types.OrderBy(t => t.TypeName).ToList();
            }
            if (famDefs.Count > 1)
            {
                famDefs = famDefs.OrderBy(f => f.FamilyName).ToList();
            }
            return famDefs;
        }

        /// <summary>
        /// Builds the element's entry and its material and paint-material entries in a fresh list,
        /// then appends them to the nested or parent list. The find-existing lookups only see the
        /// fresh list, so each call adds its own entries even when the target list already holds
        /// one of the same name.
        /// </summary>
        private void CreateTypeDefsForFamilyInstance(Element element, bool addToNestedTypeDefs)
        {
            FamilyInstance famInst = element as FamilyInstance;
            if (famInst == null)
            {
                return;
            }

            List<FamilyTypeDef> tmpTypeDefs = new List<FamilyTypeDef>();
            FamilyTypeDef famInstTypeDef = CreateTypeDefsForElement(element, ref tmpTypeDefs);
            if (famInstTypeDef != null)
            {
                // Normal materials are added before paint materials, so the grid shows the element
                // row, then its material rows, then its paint rows.
                CreateTypeDefForMaterials(famInst, famInstTypeDef, ref tmpTypeDefs, false);
                CreateTypeDefForMaterials(famInst, famInstTypeDef, ref tmpTypeDefs, true);
            }

            if (addToNestedTypeDefs)
            {
                FamilyTypeDefsForNestedItem.AddRange(tmpTypeDefs);
            }
            else
            {
                FamilyTypeDefsForParentItem.AddRange(tmpTypeDefs);
            }
        }
        private void CreateTypeDefsForSubElementsInFamInst(Element element)
        {
            FamilyInstance famInst = element as FamilyInstance;
            if (famInst == null)
            {
                return;
            }

            // Each sub-component that is a FamilyInstance is added straight into the nested list
            // by ref. Sub-components sharing a Name therefore share one entry, and their materials
            // collect in shared entries too.
            ICollection<ElementId> subComponentIds = famInst.GetSubComponentIds();
            if (subComponentIds.Any())
            {
                Autodesk.Revit.DB.Document doc = famInst.Document;
                foreach (ElementId id in subComponentIds)
                {
                    FamilyInstance subComponent = doc.GetElement(id) as FamilyInstance;
                    if (subComponent != null)
                    {
                        FamilyTypeDef subCompTypeDef = CreateTypeDefsForElement(subComponent, ref _familyTypeDefsForNestedItem);
                        if (subCompTypeDef != null)
                        {
                            CreateTypeDefForMaterials(subComponent, subCompTypeDef, ref _familyTypeDefsForNestedItem, false);
                            CreateTypeDefForMaterials(subComponent, subCompTypeDef, ref _familyTypeDefsForNestedItem, true);
                        }

                        ICollection<ElementId> subCompSubComponentIds = subComponent.GetSubComponentIds();
                        if (subCompSubComponentIds.Any())
                        {
                            // The sub-component's own sub-components are listed by the
                            // recursion, which covers nesting beyond two levels.
                            CreateTypeDefsForSubElementsInFamInst(subComponent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a supported host object with its materials and paint materials to targetTypeDefs,
        /// or to the parent list when none is given; stacked wall members pass the nested list.
        /// </summary>
        private void CreateTypeDefsForParentItemForHostObj(HostObject hostObj, List<FamilyTypeDef> targetTypeDefs = null)
        {
            if (hostObj == null || !AlviRo.IsSupportedSystemFamily(hostObj))
            {
                return;
            }

            List<FamilyTypeDef> targetDefs = _familyTypeDefsForParentItem;
            if (targetTypeDefs != null)
            {
                targetDefs = targetTypeDefs;
            }

            FamilyTypeDef curTypeDef = CreateTypeDefsForElement(hostObj, ref targetDefs);
            if (curTypeDef != null)
            {
                CreateTypeDefForMaterials(hostObj, curTypeDef, ref targetDefs, false);
                CreateTypeDefForMaterials(hostObj, curTypeDef, ref targetDefs, true);
            }
        }
        private void CreateTypeDefsForParentItemForSystemElement(Element element)
        {
            if (element == null || (!(element is Autodesk.Revit.DB.Architecture.Stairs) && !(element is Autodesk.Revit.DB.Architecture.Railing)))
            {
                return;
            }

            // Unlike CreateTypeDefForMaterials, the materials read here from the type's parameters
            // are keyed by their bare name, without the "Material " prefix; FindTypeDefForRow
            // falls back to that bare name. Paint materials are added afterwards with the usual
            // prefix.
            FamilyTypeDef curTypeDef = CreateTypeDefsForElement(element, ref _familyTypeDefsForParentItem);
            if (curTypeDef != null)
            {
                Autodesk.Revit.DB.Document doc = element.Document;
                ElementId elemTypeId = element.GetTypeId();
                ElementType elemType = doc.GetElement(elemTypeId) as ElementType;
                if (elemType != null)
                {
                    foreach (Parameter param in elemType.Parameters)
                    {
                        // Only material parameters that have a value and are not read-only count,
                        // and an invalid id means no material is assigned, so that parameter is
                        // skipped.
                        if (param.HasValue && !param.IsReadOnly && param.Definition.ParameterType == ParameterType.Material)
                        {
                            ElementId matId = param.AsElementId();
                            if (matId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                            {
                                Material curMaterial = doc.GetElement(matId) as Material;
                                if (curMaterial != null)
                                {
                                    string matName = curMaterial.Name ?? "Material";
                                    FamilyTypeDef famTypeDef = _familyTypeDefsForParentItem.FirstOrDefault(fType => fType.TypeName.Equals(matName));
                                    if (famTypeDef == null)
                                    {
                                        famTypeDef = new FamilyTypeDef()
                                        {
                                            TypeName = matName,
                                            ParentTypeDef = curTypeDef,
                                            ElementsInType = new List<Element>()
                                        };
                                        _familyTypeDefsForParentItem.Add(famTypeDef);
                                    }
                                    famTypeDef.ElementsInType.Add(curMaterial);
                                }
                            }
                        }
                    }
                }

                //create type def for paint material - material as paint
                CreateTypeDefForMaterials(element, curTypeDef, ref _familyTypeDefsForParentItem, true);
            }
        }

        /// <summary>
        /// Finds or creates the entry named by element.Name and adds the element to it, so elements
        /// sharing a Name collect in one entry. The entry is returned so material entries can point
        /// at it as their ParentTypeDef. A null element or list returns null.
        /// </summary>
        private FamilyTypeDef CreateTypeDefsForElement(Element element, ref List<FamilyTypeDef> targetTypeDefs)
        {
            if (element == null || targetTypeDefs == null)
            {
                return null;
            }
            string typeName = element.Name;
            FamilyTypeDef curTypeDef = targetTypeDefs.FirstOrDefault(fType => fType.TypeName.Equals(typeName));
            if (curTypeDef == null)
            {
                curTypeDef = new FamilyTypeDef()
                {
                    TypeName = typeName,
                    ElementsInType = new List<Element>()
                };
                targetTypeDefs.Add(curTypeDef);
            }
            curTypeDef.ElementsInType.Add(element);

            return curTypeDef;
        }
        /// <summary>
        /// Adds one entry per material returned for the element, keyed by prefix plus material
        /// name, with parentTypeDef as owner, and appends the material itself to ElementsInType.
        /// Example: material "Oak" with isPaintMaterial true goes under "Material-As Paint-Oak". A
        /// material with a null Name is keyed under the prefix plus "Material".
        /// </summary>
        private void CreateTypeDefForMaterials(Element element, FamilyTypeDef parentTypeDef, ref List<FamilyTypeDef> targetTypeDefs, bool isPaintMaterial)
        {
            if (element == null || targetTypeDefs == null)
            {
                return;
            }

            Autodesk.Revit.DB.Document doc = element.Document;
            ICollection<ElementId> matIds = null;
            string prefix = string.Empty;
            if (isPaintMaterial)
            {
                prefix = MATERIALASPAINT;
                matIds = AlviRo.GetMaterialsAsPaintIdsFromAllElements(element);
            }
            else
            {
                prefix = MATERIAL;
                matIds = AlviRo.GetMaterialIds(element);
            }

            // Ids that do not resolve to a Material in the element's document are skipped.
            foreach (ElementId matId in matIds)
            {
                Material curMaterial = doc.GetElement(matId) as Material;
                if (curMaterial != null)
                {
                    string matName = curMaterial.Name ?? "Material";
                    matName = prefix + matName;
                    FamilyTypeDef famTypeDef = targetTypeDefs.FirstOrDefault(fType => fType.TypeName.Equals(matName));
                    if (famTypeDef == null)
                    {
                        famTypeDef = new FamilyTypeDef()
                        {
                            TypeName = matName,
                            ParentTypeDef = parentTypeDef,
                            ElementsInType = new List<Element>()
                        };
                        targetTypeDefs.Add(famTypeDef);
                    }
                    famTypeDef.ElementsInType.Add(curMaterial);
                }
            }
        }
        #endregion

        #region element data populate methods
        /// <summary>
        /// Fills FamilyTypeDefsForParentItem and FamilyTypeDefsForNestedItem for one element.
        /// Walls, other host objects, stairs and railings, and mullions and panels are handled
        /// inside the supported-system-family check, and each returns there. Any other
        /// FamilyInstance gets its own entries in the parent list and its sub-components in the
        /// nested list.
        /// </summary>
        private void PopulateElementData(Element element)
        {
            if (element == null)
            {
                return;
            }

            if (AlviRo.IsSupportedSystemFamily(element))
            {
                Autodesk.Revit.DB.Wall wall = element as Autodesk.Revit.DB.Wall;
                if (wall != null)
                {
                    //stacked wall processing
                    WallType wallType = wall.WallType;
                    // Stacked walls list the stacked wall itself as parent and each member wall as
                    // nested. Other walls list themselves as parent, with their mullions and
                    // panels as nested, or their sweeps and reveals when there is no curtain grid.
                    if (wallType.Kind == WallKind.Stacked)
                    {
                        CreateTypeDefsForParentItemForHostObj(wall);
                        //create type def for nested items within stacked walls
                        CreateTypeDefsForStackedWalls(wall);
                    }
                    else
                    {
                        CreateTypeDefsForParentItemForHostObj(wall);
                        //process for curtain grid, mullions and panels
                        CreateTypeDefsForWallChilds(wall);
                    }

                    // Other walls have had their curtain grid processed above.
                    CurtainGrid curGrid = wall.CurtainGrid;
                    // For stacked walls, a curtain grid, when one exists, is processed after the
                    // member walls.
                    if (curGrid != null && wallType.Kind == WallKind.Stacked)
                    {
                        CreateTypeDefsForWallChilds(wall);
                    }

                    return;
                }

                HostObject hostObj = element as HostObject;
                if (hostObj != null)
                {
                    CreateTypeDefsForParentItemForHostObj(hostObj);
                    return;
                }

                if (element is Autodesk.Revit.DB.Architecture.Stairs || element is Autodesk.Revit.DB.Architecture.Railing)
                {
                    CreateTypeDefsForParentItemForSystemElement(element);
                    return;
                }

                if (element is Autodesk.Revit.DB.Mullion || element is Autodesk.Revit.DB.Panel)
                {
                    CreateTypeDefsForFamilyInstance(element, false);
                    return;
                }
            }

            if (element is FamilyInstance)
            {
                CreateTypeDefsForFamilyInstance(element, false);
                CreateTypeDefsForSubElementsInFamInst(element);
            }
        }
        /// <summary>
        /// Walls without a curtain grid list their sweep and reveal profiles. Curtain walls list
        /// mullions and then panels in the nested list, one per distinct Name. The name list is
        /// cleared between the two passes, so a mullion and a panel with the same name are both
        /// listed.
        /// </summary>
        private void CreateTypeDefsForWallChilds(Autodesk.Revit.DB.Wall wall)
        {
            if (wall == null)
            {
                return;
            }
            Autodesk.Revit.DB.Document doc = wall.Document;
            List<string> processedElements = new List<string>();
            CurtainGrid curGrid = wall.CurtainGrid;
            if (curGrid == null)
            {
                ProcessWallSweepsAndReveals(wall, WallSweepType.Sweep);
                ProcessWallSweepsAndReveals(wall, WallSweepType.Reveal);

                return;
            }

            ICollection<ElementId> mullionIds = curGrid.GetMullionIds();
            foreach (ElementId id in mullionIds)
            {
                Mullion mullion = doc.GetElement(id) as Mullion;
                if (mullion != null)
                {
                    if (!processedElements.Contains(mullion.Name))
                    {
                        processedElements.Add(mullion.Name);
                        CreateTypeDefsForFamilyInstance(mullion, true);
                    }
                }
            }
            processedElements.Clear();

            ICollection<ElementId> panelIds = curGrid.GetPanelIds();
            foreach (ElementId id in panelIds)
            {
                Autodesk.Revit.DB.Panel panel = doc.GetElement(id) as Autodesk.Revit.DB.Panel;
                if (panel != null)
                {
                    if (!processedElements.Contains(panel.Name))
                    {
                        processedElements.Add(panel.Name);
                        CreateTypeDefsForFamilyInstance(panel, true);
                    }
                }
            }
        }
        /// <summary>
        /// Reads sweeps or reveals of the given kind from the wall type's compound structure; a
        /// type without one adds nothing. Each profile symbol is listed as "Family : Type", e.g.
        /// profile "P" of family "F" becomes "F : P". The sweep's material is listed under its bare
        /// name, and both entries take CurrentFamilyType as parent.
        /// </summary>
        private void ProcessWallSweepsAndReveals(Autodesk.Revit.DB.Wall wall, WallSweepType sweepType)
        {
            if (wall == null)
            {
                return;
            }
            Autodesk.Revit.DB.Document doc = wall.Document;

            List<string> processedElements = new List<string>();
            CompoundStructure compStructure = wall.WallType.GetCompoundStructure();
            if (compStructure != null)
            {
                IList<WallSweepInfo> wallSweeps = wall.WallType.GetCompoundStructure().GetWallSweepsInfo(sweepType);
                foreach (WallSweepInfo curWallSweep in wallSweeps)
                {
                    // Sweeps whose profile id does not resolve to a FamilySymbol are skipped.
                    FamilySymbol sweepProfileFamSymbol = doc.GetElement(curWallSweep.ProfileId) as FamilySymbol;
                    if (sweepProfileFamSymbol != null)
                    {
                        string sweepProfileFamName = AlviRo.GetFamilyName(sweepProfileFamSymbol);
                        string profileName = string.Format("{0} : {1}", sweepProfileFamName, sweepProfileFamSymbol.Name);
                        if (!processedElements.Contains(profileName))
                        {
                            FamilyTypeDef sweepTypeDef = FamilyTypeDefsForNestedItem.FirstOrDefault(fType => fType.TypeName.Equals(profileName));
                            if (sweepTypeDef == null)
                            {
                                sweepTypeDef = new FamilyTypeDef()
                                {
                                    TypeName = profileName,
                                    ParentTypeDef = CurrentFamilyType,
                                    ElementsInType = new List<Element>()
                                };
                                FamilyTypeDefsForNestedItem.Add(sweepTypeDef);
                            }
                            sweepTypeDef.ElementsInType.Add(sweepProfileFamSymbol);

                            //sweep profile material parsing
                            ElementId matId = curWallSweep.MaterialId;
                            Material curMaterial = doc.GetElement(matId) as Material;
                            if (curMaterial != null)
                            {
                                string matName = curMaterial.Name ?? "Material";
                                FamilyTypeDef famTypeDef = FamilyTypeDefsForNestedItem.FirstOrDefault(fType => fType.TypeName.Equals(matName));
                                if (famTypeDef == null)
                                {
                                    famTypeDef = new FamilyTypeDef()
                                    {
                                        TypeName = matName,
                                        ParentTypeDef = CurrentFamilyType,
                                        ElementsInType = new List<Element>()
                                    };
                                    FamilyTypeDefsForNestedItem.Add(famTypeDef);
                                }
                                famTypeDef.ElementsInType.Add(curMaterial);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each member wall of the stacked wall goes into the nested list with its materials; a
        /// wall that is not stacked returns at once.
        /// </summary>
        private void CreateTypeDefsForStackedWalls(Autodesk.Revit.DB.Wall wall)
        {
            if (wall == null || !wall.IsStackedWall)
            {
                return;
            }

            Autodesk.Revit.DB.Document doc = wall.Document;
            IList<ElementId> stackedWallIds = wall.GetStackedWallMemberIds();
            foreach (ElementId id in stackedWallIds)
            {
                Autodesk.Revit.DB.Wall childWall = doc.GetElement(id) as Autodesk.Revit.DB.Wall;
                if (childWall != null)
                {
                    CreateTypeDefsForParentItemForHostObj(childWall, FamilyTypeDefsForNestedItem);
                }
            }
        }
        #endregion

        #region family type creation methods
        /// <summary>
        /// Only host objects are handled here; other system elements such as stairs or railings get
        /// no new type from this path.
        /// </summary>
        private void UpdateSystemFamilyType(Element element)
        {
            HostObject hostObj = element as HostObject;
            if (hostObj != null)
            {
                CreateAndApplyTypeToHostObjAttributes(hostObj);
            }
        }
        /// <summary>
        /// Duplicates the host's type under _newTypeName inside a transaction and calls
        /// AlviRo.ClearProductTagProperties on the copy before the commit. On an exception the
        /// transaction is rolled back, a message is shown and the new type stays null, so the
        /// replace step is skipped. With _isReplaceType set, every HostObject of the current type
        /// is switched to the new type in a second transaction, and the element is parsed again.
        /// </summary>
        private void CreateAndApplyTypeToHostObjAttributes(HostObject hostObj)
        {
            if (hostObj == null)
            {
                return;
            }

            Autodesk.Revit.DB.Document doc = hostObj.Document;
            ElementId hostTypeId = hostObj.GetTypeId();
            HostObjAttributes hostObjAttr = doc.GetElement(hostTypeId) as HostObjAttributes;
            HostObjAttributes newHostObjAttr = null;
            if (hostObjAttr != null)
            {
                using (Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(doc, "Update HostObjectType"))
                {
                    try
                    {
                        trans.Start();
                        newHostObjAttr = hostObjAttr.Duplicate(_newTypeName) as HostObjAttributes;
                        AlviRo.ClearProductTagProperties(newHostObjAttr);
                        trans.Commit();
                    }
                    catch (Exception e)
                    {
                        trans.RollBack();
                        string message = string.Format("Error: while updating family type of {0}: {1}", hostObj.Category.Name, e.Message);
                        TaskDialog.Show("Error in updating type", message);
                    }
                }

                // Called after the duplication transaction has ended and before any type
                // replacement.
                AlviRo.ClearTypeImagePropInSysFamily(newHostObjAttr);
                if (_isReplaceType && newHostObjAttr != null)
                {
                    using (Autodesk.Revit.DB.Transaction updateElemType = new Autodesk.Revit.DB.Transaction(CachedDoc, "UpdateElements"))
                    {
                        updateElemType.Start();
                        foreach (Element elem in CurrentFamilyType.ElementsInType)
                        {
                            HostObject htObj = elem as HostObject;
                            if (htObj != null)
                            {
                                htObj.ChangeTypeId(newHostObjAttr.Id);
                            }
                        }
                        updateElemType.Commit();
                    }
                    ParseSelectedElement(_selElement);
                }
            }
        }
        /// <summary>
        /// With a symbol, it duplicates the symbol under _newTypeName in a transaction and calls
        /// AlviRo.ClearProductTagProperties on the copy. It then calls
        /// AlviRo.ClearTypeImagePropertyInFamilyDoc with the copy and the tagged instance. Without
        /// a symbol, AlviRo.CreateNewTypeForFamilyInstance creates the type; newFamType stays null,
        /// so no instances are switched. With _isReplaceType, every FamilyInstance of the current
        /// type gets the new symbol, and the element is parsed again.
        /// </summary>
        private void CreateAndApplyTypeToFamilyInstance(FamilySymbol curFamType)
        {
            FamilySymbol newFamType = null;
            FamilyInstance famInst = _taggingElement as FamilyInstance;
            if (curFamType != null)
            {
                using (Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(CachedDoc, "Duplicate FamilyType"))
                {
                    trans.Start();
                    newFamType = curFamType.Duplicate(_newTypeName) as FamilySymbol;
                    AlviRo.ClearProductTagProperties(newFamType);
                    trans.Commit();
                }

                AlviRo.ClearTypeImagePropertyInFamilyDoc(newFamType, famInst);
            }
            else
            {
                AlviRo.CreateNewTypeForFamilyInstance(famInst, _newTypeName);
            }

            if (_isReplaceType && newFamType != null)
            {
                using (Autodesk.Revit.DB.Transaction updateTrans = new Autodesk.Revit.DB.Transaction(CachedDoc, "UpdateElements"))
                {
                    updateTrans.Start();
                    foreach (Element elem in CurrentFamilyType.ElementsInType)
                    {
                        FamilyInstance famInstance = elem as FamilyInstance;
                        if (famInstance != null)
                        {
                            famInstance.Symbol = newFamType;
                        }
                    }
                    updateTrans.Commit();
                }
                ParseSelectedElement(_selElement);
            }
        }
        #endregion

        #region other methods
        /// <summary>
        /// Called with results coming back from the browser, and writes them into the row chosen by
        /// the last command; with no row chosen it does nothing.
        /// </summary>
        public override void UpdateSelectedTaggingItem(string url, string manufacturer, string model)
        {
            if (SelectedTaggingItem == null)
            {
                return;
            }

            SelectedTaggingItem.Manufacturer = manufacturer;
            SelectedTaggingItem.Model = model;
            SelectedTaggingItem.URL = url;
        }
        public override void UpdateProductTagEditorGrid()
        {
            UpdateTaggingItemList(_currentFamilyTypeDef);
        }
        /// <summary>
        /// Clears both grid sources and both type-def lists, then rebuilds them from only the first
        /// element of the type. PopulateElementData fills the type-def lists, and
        /// AddElementDataToGridDataSrc turns each entry into a row. A type with no elements leaves
        /// the grids empty. Because the lists are cleared in place, bound views see the change only
        /// after RefreshProductTAGEditor.
        /// </summary>
        private void UpdateTaggingItemList(FamilyTypeDef famTypeDef)
        {
            if (famTypeDef == null)
            {
                return;
            }

            TaggingItemGridSrc.Clear();
            SharedFamiliesGridSrc.Clear();
            HasSharedFamilies = false;
            FamilyTypeDefsForParentItem.Clear();
            FamilyTypeDefsForNestedItem.Clear();
            if (!famTypeDef.ElementsInType.Any())
            {
                RefreshProductTAGEditor();
                return;
            }

            Element element = famTypeDef.ElementsInType.FirstOrDefault();
            if (element != null)
            {
                PopulateElementData(element);
                AddElementDataToGridDataSrc();

                HasSharedFamilies = SharedFamiliesGridSrc.Any();
                RefreshProductTAGEditor();
            }
        }

        /// <summary>
        /// Works only while the parent window's Content is a ProductTAGEditorUC; otherwise the
        /// grids are not refreshed.
        /// </summary>
        private void RefreshProductTAGEditor()
        {
            ProductTAGEditorUC productTAGEditorUC = _parentWindow.Content as ProductTAGEditorUC;
            if (productTAGEditorUC != null)
            {
                productTAGEditorUC.TaggingItemDataGrid.Items.Refresh();
                productTAGEditorUC.NestedTaggingDataGrid.Items.Refresh();
            }
        }
        private void AddElementDataToGridDataSrc()
        {
            if (FamilyTypeDefsForParentItem.Any())
            {
                AddElementToTaggingGridDataSrc();
            }
            if (FamilyTypeDefsForNestedItem.Any())
            {
                AddElementsToNestedGridDataSrc();
            }
        }

        /// <summary>
        /// Adds one row per entry of FamilyTypeDefsForParentItem, in list order. Material entries
        /// read manufacturer, model and URL from the material. Other entries read them from the
        /// first element's ElementType, so an instance entry shows its type's data. Stacked wall
        /// types are shown as not editable.
        /// </summary>
        private void AddElementToTaggingGridDataSrc()
        {
            SortedList<string, string> materialPaintAreasSrcList = null;
            foreach (FamilyTypeDef famTypeDef in FamilyTypeDefsForParentItem)
            {
                Element elem = famTypeDef.ElementsInType.FirstOrDefault();
                bool isMaterial = elem is Material;
                string catName = AlviRo.GetCategoryName(elem);
                string matName = string.Empty;
                string manufacturer = string.Empty;
                string model = string.Empty;
                string sweetUrl = string.Empty;
                object quantity = null;
                bool isEditable = true;
                bool isPaintMaterial = false;
                if (isMaterial)
                {
                    Material mat = (Material)elem;
                    matName = mat.Name ?? "Material";
                    manufacturer = AlviRo.GetElementStrParamValue(mat, AlviRo.ProductManufacturer);
                    model = AlviRo.GetElementStrParamValue(mat, AlviRo.ProductModel);
                    sweetUrl = AlviRo.GetSweetUrlValue(mat);

                    if (famTypeDef.TypeName.StartsWith(this.MATERIALASPAINT))
                    {
                        isPaintMaterial = true;
                        // Paint areas are computed once, from the owner of the first paint entry
                        // found, and reused for every later paint row in this list.
                        if (materialPaintAreasSrcList == null)
                        {
                            materialPaintAreasSrcList = CalculatePaintMaterialArea(famTypeDef.ParentTypeDef);
                        }
                        if (materialPaintAreasSrcList != null && !string.IsNullOrEmpty(mat.Name) && materialPaintAreasSrcList.ContainsKey(mat.Name))
                        {
                            // Areas are keyed by material name, so a paint material with no
                            // measured area, or with a zero total, gets no quantity.
                            quantity = materialPaintAreasSrcList[mat.Name];
                        }
                    }
                    else
                    {
                        quantity = CalculateQuantity(mat);
                    }
                }
                else
                {
                    Autodesk.Revit.DB.Document curDoc = elem.Document;
                    ElementId typeId = elem.GetTypeId();
                    ElementType elemType = curDoc.GetElement(typeId) as ElementType;
                    if (elemType != null)
                    {
                        matName = elemType.Name;
                        manufacturer = AlviRo.GetElementStrParamValue(elemType, AlviRo.ProductManufacturer);
                        model = AlviRo.GetElementStrParamValue(elemType, AlviRo.ProductModel);
                        sweetUrl = AlviRo.GetSweetUrlValue(elemType);

                        quantity = CalculateQuantity(elemType);
                        WallType wallType = elemType as WallType;
                        if (wallType != null && wallType.Kind == WallKind.Stacked)
                        {
                            isEditable = false;
                        }
                    }
                }

                TaggingItem curTaggingItem = new TaggingItem()
                {
                    Category = catName,
                    Name = matName,
                    URL = sweetUrl,
                    Manufacturer = manufacturer,
                    Model = model,
                    Quantity = quantity,
                    IsMaterial = isMaterial,
                    IsPaintMaterial = isPaintMaterial,
                    IsEditable = isEditable
                };
                TaggingItemGridSrc.Add(curTaggingItem);
            }
        }
        /// <summary>
        /// Builds rows the same way as the parent grid, but from FamilyTypeDefsForNestedItem.
        /// prevTypeDef remembers the last non-material entry, and paint areas are recomputed
        /// whenever a paint entry's ParentTypeDef differs from it.
        /// </summary>
        private void AddElementsToNestedGridDataSrc()
        {
            FamilyTypeDef prevTypeDef = null;
            SortedList<string, string> materialPaintAreasSrcList = null;
            foreach (FamilyTypeDef famTypeDef in FamilyTypeDefsForNestedItem)
            {
                string matName = string.Empty;
                string manufacturer = string.Empty;
                string model = string.Empty;
                string sweetUrl = string.Empty;
                object quantity = null;
                bool isEditable = true;

                Element elem = famTypeDef.ElementsInType.FirstOrDefault();
                string catName = AlviRo.GetCategoryName(elem);
                bool isMaterial = elem is Material;
                bool isPaintMaterial = false;
                if (isMaterial)
                {
                    Material mat = (Material)elem;
                    matName = mat.Name ?? "Material";
                    manufacturer = AlviRo.GetElementStrParamValue(mat, AlviRo.ProductManufacturer);
                    model = AlviRo.GetElementStrParamValue(mat, AlviRo.ProductModel);
                    sweetUrl = AlviRo.GetSweetUrlValue(mat);

                    if (famTypeDef.TypeName.StartsWith(this.MATERIALASPAINT))
                    {
                        isPaintMaterial = true;
                        if (materialPaintAreasSrcList == null || (famTypeDef.ParentTypeDef != prevTypeDef))
                        {
                            // The paint row is passed, so the areas are measured on its parent.
                            materialPaintAreasSrcList = CalculatePaintMaterialArea(famTypeDef);
                        }
                        if (materialPaintAreasSrcList != null && !string.IsNullOrEmpty(mat.Name) && materialPaintAreasSrcList.ContainsKey(mat.Name))
                        {
                            quantity = materialPaintAreasSrcList[mat.Name];
                        }
                    }
                    else
                    {
                        quantity = CalculateQuantity(mat, famTypeDef);
                    }
                }
                else
                {
                    prevTypeDef = famTypeDef;
                    Autodesk.Revit.DB.Document curDoc = elem.Document;
                    ElementId typeId = elem.GetTypeId();
                    // Sweep profile entries hold FamilySymbols, which have no type id; they are
                    // shown as "Family : Type", with data read from the symbol itself. Elements
                    // with no type id that are not symbols keep empty fields.
                    if (typeId == ElementId.InvalidElementId)
                    {
                        if (elem is FamilySymbol)
                        {
                            FamilySymbol famSym = elem as FamilySymbol;
                            string curFamName = AlviRo.GetFamilyName(famSym);
                            matName = string.Format("{0} : {1}", curFamName, famSym.Name);
                            manufacturer = AlviRo.GetElementStrParamValue(famSym, AlviRo.ProductManufacturer);
                            model = AlviRo.GetElementStrParamValue(famSym, AlviRo.ProductModel);
                            sweetUrl = AlviRo.GetSweetUrlValue(famSym);
                            quantity = CalculateQuantity(famSym, famTypeDef);
                        }
                    }
                    else
                    {
                        ElementType elemType = curDoc.GetElement(typeId) as ElementType;
                        if (elemType != null)
                        {
                            matName = elemType.Name;
                            manufacturer = AlviRo.GetElementStrParamValue(elemType, AlviRo.ProductManufacturer);
                            model = AlviRo.GetElementStrParamValue(elemType, AlviRo.ProductModel);
                            sweetUrl = AlviRo.GetSweetUrlValue(elemType);
                            quantity = CalculateQuantity(elemType, famTypeDef);
                        }
                    }
                }

                TaggingItem curTaggingItem = new TaggingItem()
                {
                    Category = catName,
                    Name = matName,
                    URL = sweetUrl,
                    Manufacturer = manufacturer,
                    Model = model,
                    Quantity = quantity,
                    IsMaterial = isMaterial,
                    IsPaintMaterial = isPaintMaterial,
                    IsEditable = isEditable
                };
                SharedFamiliesGridSrc.Add(curTaggingItem);
            }
        }
        /// <summary>
        /// Picks the quantity by element kind. Host objects and their types give a summed area
        /// string, railing types a length string, and materials their area on the owning elements.
        /// Anything else gives the count of instances of the first element's symbol, as an int. In
        /// that last case the result is null when the type has no elements or its first element is
        /// not a FamilyInstance.
        /// </summary>
        private object CalculateQuantity(Element element, FamilyTypeDef curTypeDef = null)
        {
            if (element is Wall || element is WallType || element is RoofBase || element is RoofType
                || element is Ceiling || element is CeilingType || element is Floor || element is FloorType)
            {
                return CalcWallCeilingRoofArea(curTypeDef);
            }

            if (element is RailingType)
            {
                // The length is always measured on CurrentFamilyType, even when the railing type
                // comes from a nested entry.
                return CalculateLength<Autodesk.Revit.DB.Architecture.Railing>();
            }

            Material mat = element as Material;
            if (mat != null)
            {
                return CalculateMaterialArea(mat, curTypeDef);
            }

            object curQty = null;

            FamilyTypeDef curFamilyTypeDef = curTypeDef ?? CurrentFamilyType;
            if (curFamilyTypeDef.ElementsInType.Any())
            {
                Element elemInTypeDef = curFamilyTypeDef.ElementsInType[0];
                FamilyInstance famInst = elemInTypeDef as FamilyInstance;
                if (famInst != null)
                {
                    List<Element> elemsInType = AlviRo.GetFamilyInstanceInType(famInst.Symbol);
                    curQty = elemsInType.Count;
                }
            }

            return curQty;
        }
        /// <summary>
        /// The length of the elements of class T (railings) in the current type, or in the given
        /// entry's type, formatted like CalcWallCeilingRoofArea.
        /// </summary>
        private string CalculateLength<T>(FamilyTypeDef curTypeDef = null) where T : Element
        {
            FamilyTypeDef typeDef = curTypeDef ?? CurrentFamilyType;
            return CalcUtil.GetTotalLengthText(typeDef.ElementsInType.OfType<T>(), CachedDoc);
        }

        /// <summary>
        /// Sums the "Area" parameter of every host object in the entry, rounds the internal value
        /// to two places, converts it to the document's display unit and appends the unit label
        /// when there is one. Example: 10.764 rounds to 10.76 and, with square metres displayed,
        /// converts to about 0.9996, printed as "1.00" plus the label. A zero total returns an
        /// empty string.
        /// </summary>
        private string CalcWallCeilingRoofArea(FamilyTypeDef curTypeDef = null)
        {
            string areaString = string.Empty;
            double totalWallArea = 0;

            FamilyTypeDef curFamilyTypeDef = curTypeDef ?? CurrentFamilyType;
            foreach (Element element in curFamilyTypeDef.ElementsInType)
            {
                HostObject hostObj = element as HostObject;
                if (hostObj != null)
                {
                    Parameter areaParam = AlviRo.GetParameter(hostObj, "Area");
                    if (areaParam != null)
                    {
                        totalWallArea = totalWallArea + areaParam.AsDouble();
                    }
                }
            }
            FormatOptions areaFormatOptions = AlviRo.GetUnitsFormatOptions(CachedDoc, UnitType.UT_Area);
            string unitName = string.Empty;

            // Without a unit symbol, unitName stays empty and the text ends in a space, such as
            // "12.50 ".
            if (totalWallArea != 0)
            {
                totalWallArea = Math.Round(totalWallArea, 2);
                totalWallArea = UnitUtils.ConvertFromInternalUnits(totalWallArea, areaFormatOptions.DisplayUnits);
                if (areaFormatOptions.CanHaveUnitSymbol())
                {
                    if (areaFormatOptions.UnitSymbol != UnitSymbolType.UST_NONE)
                    {
                        unitName = LabelUtils.GetLabelFor(areaFormatOptions.UnitSymbol);
                    }
                }
                areaString = string.Format("{0:F} {1}", totalWallArea, unitName);
            }
            return areaString;
        }
        /// <summary>
        /// Measures the material on the owner entry: curTypeDef's ParentTypeDef, or else the
        /// current type. It collects every non-type element that has the same category and Name as
        /// the owner's first element, and sums GetMaterialArea with paint excluded. The result is
        /// formatted like CalcWallCeilingRoofArea. An owner with no elements, or a zero total,
        /// gives an empty string.
        /// </summary>
        private string CalculateMaterialArea(Material material, FamilyTypeDef curTypeDef = null)
        {
            string areaString = string.Empty;
            if (material == null)
            {
                return areaString;
            }

            FamilyTypeDef curFamTypeDef = CurrentFamilyType;
            if (curTypeDef != null && curTypeDef.ParentTypeDef != null)
            {
                curFamTypeDef = curTypeDef.ParentTypeDef;
            }
            if (!curFamTypeDef.ElementsInType.Any())
            {
                return areaString;
            }

            Autodesk.Revit.DB.Document doc = material.Document;
            Element parentElem = curFamTypeDef.ElementsInType[0];
            // Because matching is by category and Name, every instance in the document with that
            // name counts, not only the elements held in the entry.
            List<Element> elems = new FilteredElementCollector(doc).OfCategoryId(parentElem.Category.Id)
                .WhereElementIsNotElementType()
                .Where(elem => elem.Name.Equals(parentElem.Name))
                .ToList();
            double totalArea = 0;
            foreach (Element elem in elems)
            {
                totalArea += elem.GetMaterialArea(material.Id, false);
            }

            FormatOptions areaFormatOptions = AlviRo.GetUnitsFormatOptions(CachedDoc, UnitType.UT_Area);
            string unitName = string.Empty;

            if (totalArea != 0)
            {
                totalArea = Math.Round(totalArea, 2);
                totalArea = UnitUtils.ConvertFromInternalUnits(totalArea, areaFormatOptions.DisplayUnits);
                if (areaFormatOptions.CanHaveUnitSymbol())
                {
                    if (areaFormatOptions.UnitSymbol != UnitSymbolType.UST_NONE)
                    {
                        unitName = LabelUtils.GetLabelFor(areaFormatOptions.UnitSymbol);
                    }
                }
                areaString = string.Format("{0:F} {1}", totalArea, unitName);
            }
            return areaString;
        }

        /// <summary>
        /// Returns formatted paint areas per material name for all document elements sharing the
        /// owner's category and Name. The owner is curTypeDef's ParentTypeDef when it has one,
        /// otherwise the current type. The nested grid passes the paint entry itself. The parent
        /// grid passes the paint entry's parent, whose own ParentTypeDef is not set by
        /// CreateTypeDefsForElement, so the current type is used there.
        /// </summary>
        private SortedList<string, string> CalculatePaintMaterialArea(FamilyTypeDef curTypeDef = null)
        {
            SortedList<string, string> materialPaintAreasSrcList = new SortedList<string, string>();
            FamilyTypeDef curFamilyTypeDef = CurrentFamilyType;
            if (curTypeDef != null && curTypeDef.ParentTypeDef != null)
            {
                curFamilyTypeDef = curTypeDef.ParentTypeDef;
            }
            if (!curFamilyTypeDef.ElementsInType.Any())
            {
                return materialPaintAreasSrcList;
            }

            Autodesk.Revit.DB.Document doc = curFamilyTypeDef.ElementsInType[0].Document;
            Element parentElem = curFamilyTypeDef.ElementsInType[0];
            List<Element> elems = new FilteredElementCollector(doc).OfCategoryId(parentElem.Category.Id)
                .WhereElementIsNotElementType()
                .Where(elem => elem.Name.Equals(parentElem.Name))
                .ToList();
            Dictionary<string, double> matPaintAreasList = new Dictionary<string, double>();
            foreach (Element elem in elems)
            {
                // GetMaterialIds(true) returns paint material ids only. Areas are summed per
                // material name across all matched elements, so a name met twice adds to its
                // total.
                ICollection<ElementId> ids = elem.GetMaterialIds(true);
                foreach (ElementId id in ids)
                {
                    Material material = doc.GetElement(id) as Material;
                    if (material != null)
                    {
                        double volume = elem.GetMaterialVolume(material.Id);
                        double area = elem.GetMaterialArea(material.Id, true);

                        if (!matPaintAreasList.Keys.Contains(material.Name))
                        {
                            matPaintAreasList[material.Name] = area;
                        }
                        else
                        {
                            matPaintAreasList[material.Name] = matPaintAreasList[material.Name] + area;
                        }
                    }
                }
            }

            FormatOptions areaFormatOptions = AlviRo.GetUnitsFormatOptions(CachedDoc, UnitType.UT_Area);
            string unitName = string.Empty;
            foreach (KeyValuePair<string, double> subcompMatAreaEntry in matPaintAreasList)
            {
                double totalArea = subcompMatAreaEntry.Value;
                // Zero totals are left out of the result, so their rows get no quantity.
                if (totalArea != 0)
                {
                    totalArea = Math.Round(totalArea, 2);
                    totalArea = UnitUtils.ConvertFromInternalUnits(totalArea, areaFormatOptions.DisplayUnits);
                    if (areaFormatOptions.CanHaveUnitSymbol())
                    {
                        if (areaFormatOptions.UnitSymbol != UnitSymbolType.UST_NONE)
                        {
                            unitName = LabelUtils.GetLabelFor(areaFormatOptions.UnitSymbol);
                        }
                    }
                    string areaString = string.Format("{0:F} {1}", totalArea, unitName);
                    materialPaintAreasSrcList[subcompMatAreaEntry.Key] = areaString;
                }
            }
            return materialPaintAreasSrcList;
        }
        /// <summary>
        /// Builds the search URL from the category that AlviRo.GetKnownCategory gives for
        /// _taggingElement's category name; an empty result opens nothing. The modal window blocks
        /// until it is closed, and its Closing handler may post data back. Screens taller than 1000
        /// get a minimum height of 1000, and others get their height minus 150; e.g. 900 gives 750.
        /// </summary>
        public void DisplayTagItBrowserWindow()
        {
            string knownCategory = AlviRo.GetKnownCategory(_taggingElement.Category.Name);
            if (string.IsNullOrEmpty(knownCategory))
            {
                return;
            }

            string searchCategory = HttpUtility.UrlPathEncode(knownCategory);
            // Product data and the search box search the product category, compared
            // case-insensitively; a search keyword replaces the category search URL entirely.
            if (SweetsApp.PluginSource.ToUpper() == "PRODUCTTAG" || SweetsApp.PluginSource == SweetsApp.PluginSrcSweetsName)
            {
                sweetsUrl = new Uri(string.Format(AlviRo.SweetsSearchUrl, searchCategory));

                if (!string.IsNullOrEmpty(_searchKeyword))
                {
                    string searchKeyword = HttpUtility.UrlPathEncode(_searchKeyword);
                    sweetsUrl = new Uri(string.Format(AlviRo.SweetsSearchBoxUrl, searchKeyword));
                }
            }
            else
            {
                // Other plugin sources fill the category into the pattern AlviRo.GetSearchUrl
                // returns, and _searchKeyword is not used.
                sweetsUrl = new Uri(string.Format(AlviRo.GetSearchUrl(SweetsApp.PluginSource), searchCategory));
            }

            BrowserViewDlg browserViewDlg = new BrowserViewDlg(CachedUiApp.ActiveUIDocument, _taggingElement, this, sweetsUrl, string.Empty);

            double windowHeight = SystemParameters.VirtualScreenHeight;
            if (windowHeight > 1000)
            {
                windowHeight = 1000;
            }
            else
            {
                windowHeight = windowHeight - 150;
            }

            System.Windows.Window browserViewWindow = new System.Windows.Window()
            {
                Name = "SweetsBrowser",
                Content = browserViewDlg,
                Title = "Sweets App ",
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                WindowStyle = System.Windows.WindowStyle.SingleBorderWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                MinHeight = windowHeight,
                SizeToContent = System.Windows.SizeToContent.Manual
            };
            // The owner is the window that holds the parent window, so the browser stays above the
            // dialog. HasBrowserViewOpen is set here and not cleared anywhere in this class.
            browserViewWindow.Owner = System.Windows.Window.GetWindow(_parentWindow);
            browserViewWindow.Closing += sweetBrowser_Closing;
            HasBrowserViewOpen = true;
            browserViewWindow.ShowDialog();
        }
        /// <summary>
        /// Calls AlviRo.SendPostData unless the window closes with DialogResult true; a null
        /// result, as when the window is simply closed, counts as not true.
        /// </summary>
        private void sweetBrowser_Closing(object sender, CancelEventArgs e)
        {
            System.Windows.Window browserViewWindow = sender as System.Windows.Window;
            if (browserViewWindow != null)
            {
                if (!browserViewWindow.DialogResult.HasValue || !browserViewWindow.DialogResult.Value)
                {
                    AlviRo.SendPostData(CachedUiApp.ActiveUIDocument);
                }
            }
        }
        /// <summary>
        /// Shows the create-type dialog modally, then copies its name and replace flag. An empty
        /// name clears both, which makes CreateNewType stop without changes.
        /// </summary>
        public void DisplayCreateNewTypeWindow()
        {
            CreateNewTypeUC createNewTypeUC = new CreateNewTypeUC();
            System.Windows.Window curWindow = new System.Windows.Window()
            {
                Name = "createNewType",
                Content = createNewTypeUC,
                Title = "Create New Type",
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = System.Windows.WindowStyle.SingleBorderWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                Width = 400,
                Height = 200,
                MinWidth = 400,
                MinHeight = 200,
                SizeToContent = System.Windows.SizeToContent.Manual
            };
            curWindow.Owner = System.Windows.Window.GetWindow(_parentWindow);
            curWindow.ShowDialog();

            if (!string.IsNullOrEmpty(createNewTypeUC.NewTypeName))
            {
                _newTypeName = createNewTypeUC.NewTypeName;
                _isReplaceType = createNewTypeUC.IsReplaceType;
            }
            else
            {
                _newTypeName = string.Empty;
                _isReplaceType = false;
            }
        }
        #endregion
        #endregion
    }
}
