/*
 * Backs a WPF dialog that shows product-tagging rows for a selected Revit element and the parts
 * and materials related to it, and passes the rows the user checks to TaggingWebBridge. The
 * constructor caches the UI application and parses the element into families and types. Setting
 * CurrentFamilyType then clears and rebuilds a parent entry list and a nested entry list, turns
 * each entry into a TaggingItem row with name, manufacturer, model, URL and a quantity, and
 * refreshes the two data grids. Material entries point to the entry of the element that carries
 * them. Quantities are derived from that parent: host areas, railing lengths, instance counts or
 * material areas in display units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using RalmeNo.Utilities;
using RalmeNo.BrowserHelper;

namespace RalmeNo.Dialogs
{
    public partial class DeleteCustomPropsVM : ViewModelBase
    {
        #region Class Variables
        /// <summary>
        /// The element the dialog was opened for, and the starting point for ParseSelectedElement.
        /// </summary>
        private Element _selElement;
        private Element _taggingElement;
        /// <summary>
        /// Owner window. RefreshProductTAGEditor reads its Content to reach the two data grids, so
        /// the grids are refreshed only while that content is a DeleteCustomPropsUC.
        /// </summary>
        private Window _parentWindow;
        private List<FamilyDef> _familyDefs;
        private List<FamilyTypeDef> _familyTypeDefs;
        /// <summary>
        /// Entries behind the main grid: one per element name of the element being shown, plus one
        /// per material it carries. UpdateTaggingItemList clears and rebuilds them for every new
        /// type selection.
        /// </summary>
        private List<FamilyTypeDef> _familyTypeDefsForParentItem;    
        /// <summary>
        /// Entries behind the nested grid: stacked-wall members, curtain mullions and panels, and
        /// family subcomponents, each with its materials.
        /// </summary>
        private List<FamilyTypeDef> _familyTypeDefsForNestedItem;  
        private FamilyDef _currentFamilyDef;
        private FamilyTypeDef _currentFamilyTypeDef;
        /// <summary>
        /// Both row lists are cleared and refilled in place rather than replaced, so the grids stay
        /// bound to the same instances. Because List&lt;T&gt; raises no change events,
        /// RefreshProductTAGEditor must refresh the grids' items after each rebuild.
        /// </summary>
        private List<TaggingItem> _taggingItemGridSrc;
        private List<TaggingItem> _sharedFamilyGridSrc;
        private bool _hasSharedFamilies;
        private string _newTypeName;
        /// <summary>
        /// Prefixes put in front of a material's name in entry names, so plain and paint uses of
        /// one material get separate entries, e.g. "Material Concrete" and "Material-As
        /// Paint-Concrete". The grid builders test StartsWith on the paint prefix to tell the two
        /// apart.
        /// </summary>
        private readonly string MATERIAL = "Material ";
        private readonly string MATERIALASPAINT = "Material-As Paint-";
        #endregion //Class Variables

        #region Public Properties

        //A cached version of commandData.Application.
        private static UIApplication _cachedUiApp = null;
        /// <summary>
        /// Static, so every instance shares it, and it holds the application of the most recently
        /// constructed view model. CachedApp and CachedDoc dereference it, so they work only after
        /// a constructor has run.
        /// </summary>
        public static UIApplication CachedUiApp
        {
            get
            {
                return _cachedUiApp;
            }
        }

        public static Autodesk.Revit.ApplicationServices.Application CachedApp
        {
            get
            {
                return _cachedUiApp.Application;
            }
        }

        /// <summary>
        /// Reads the active document on every call, so it follows whichever document is active at
        /// that moment. That document may differ from the selected element's own Document.
        /// </summary>
        public static Document CachedDoc
        {
            get
            {
                return _cachedUiApp.ActiveUIDocument.Document;
            }
        }
        /// <summary>
        /// The setter raises no change notification, and ParseSelectedElement assigns the backing
        /// field directly anyway.
        /// </summary>
        public List<FamilyDef> FamilyDefs
        {
            get { return _familyDefs; }
            set { _familyDefs = value; }
        }

        /// <summary>
        /// Notifies on set. ParseSelectedElement writes the backing field directly while parsing,
        /// so only the assignment in UpdateCurrentFamilyType raises this change.
        /// </summary>
        public List<FamilyTypeDef> FamilyTypeDefs
        {
            get { return _familyTypeDefs; }
            set
            {
                _familyTypeDefs = value;
                OnPropertyChanged("FamilyTypeDefs");
            }
        }

        public List<FamilyTypeDef> FamilyTypeDefsForParentItem
        {
            get { return _familyTypeDefsForParentItem; }
            set
            {
                _familyTypeDefsForParentItem = value;
                OnPropertyChanged("FamilyTypeDefsForParentItem");
            }
        }

        public List<FamilyTypeDef> FamilyTypeDefsForNestedItem
        {
            get { return _familyTypeDefsForNestedItem; }
            set
            {
                _familyTypeDefsForNestedItem = value;
                OnPropertyChanged("FamilyTypeDefsForNestedItem");
            }
        }

        /// <summary>
        /// Setting a family notifies, then goes through UpdateCurrentFamilyType to move the type
        /// selection to the family's first type, which rebuilds the grids. While no type has been
        /// chosen yet, that second step is skipped.
        /// </summary>
        public FamilyDef CurrentFamily
        {
            get { return _currentFamilyDef; }
            set
            {
                _currentFamilyDef = value;
                OnPropertyChanged("CurrentFamily");
                UpdateCurrentFamilyType();
            }
        }

        /// <summary>
        /// Setting a type is what rebuilds both grids: UpdateTaggingItemList clears them and
        /// repopulates them from the type's first element. Setting null only raises the
        /// notification.
        /// </summary>
        public FamilyTypeDef CurrentFamilyType
        {
            get { return _currentFamilyTypeDef; }
            set
            {
                _currentFamilyTypeDef = value;
                OnPropertyChanged("CurrentFamilyType");
                UpdateTaggingItemList(_currentFamilyTypeDef);
            }
        }

        /// <summary>
        /// Rows of the main grid. DeleteCustomProperties reads each row's DeleteProps flag from
        /// this list.
        /// </summary>
        public List<TaggingItem> TaggingItemGridSrc
        {
            get { return _taggingItemGridSrc; }
            set
            {
                _taggingItemGridSrc = value;
                OnPropertyChanged("TaggingItemGridSrc");
            }
        }

        /// <summary>
        /// Rows of the nested grid. DeleteCustomProperties also uses this list to decide which
        /// entry list a checked row is resolved against.
        /// </summary>
        public List<TaggingItem> SharedFamiliesGridSrc
        {
            get { return _sharedFamilyGridSrc; }
            set
            {
                _sharedFamilyGridSrc = value;
                OnPropertyChanged("SharedFamiliesGridSrc");
            }
        }

        public bool HasBrowserViewOpen { get; set; }

        /// <summary>
        /// The row being worked on. UpdateSelectedTaggingItem writes into it, and
        /// DeleteCustomProperties points it at each checked row in turn, because GetTaggingElement
        /// reads its IsMaterial flag.
        /// </summary>
        public override TaggingItem SelectedTaggingItem { get; set; }

        /// <summary>
        /// Set after every rebuild from whether the nested grid has any rows, and reset to false
        /// before the lists are cleared.
        /// </summary>
        public bool HasSharedFamilies 
        {
            get { return _hasSharedFamilies;}
            set
            { 
                _hasSharedFamilies = value;
                OnPropertyChanged("HasSharedFamilies");
           }
        }

        /// <summary>
        /// Passed unchanged as the last argument of TagElements in DeleteCustomProperties.
        /// </summary>
        public bool DeletePropFeilds { get; set; }
        #endregion //Public Properties

        #region Constructors


        /// <summary>
        /// The row lists and both entry lists are created before ParseSelectedElement runs, because
        /// setting CurrentFamilyType during parsing calls UpdateTaggingItemList, which clears them.
        /// The UI application is cached first because the builders and area calculations read
        /// CachedDoc. A null element leaves every selection null and both grids empty.
        /// </summary>
        public DeleteCustomPropsVM(ExternalCommandData commandData, Element selectedElement, Window parentWnd) 
        {
            _cachedUiApp = commandData.Application;
            _selElement = selectedElement;
            _taggingElement = _selElement; //initialize tagging element to the selected element.
            _parentWindow = parentWnd;
            TaggingItemGridSrc = new List<TaggingItem>();
            SharedFamiliesGridSrc = new List<TaggingItem>();
            _familyTypeDefsForParentItem = new List<FamilyTypeDef>();
            _familyTypeDefsForNestedItem = new List<FamilyTypeDef>();
            _newTypeName = string.Empty;

            ParseSelectedElement(_selElement);
        }
        #endregion //Constructors

        #region Class Helpers

        /// <summary>
        /// Runs after CurrentFamily changes. During the first parse CurrentFamilyType is still
        /// null, so this returns early and ParseSelectedElement selects the type that matches the
        /// element. On later family changes it publishes the family's types and selects Types[0],
        /// which triggers a rebuild; this relies on the chosen family having at least one type.
        /// </summary>
        private void UpdateCurrentFamilyType()
        {
            if (CurrentFamilyType == null)
                return;

            if (CurrentFamily != null)
            {
                FamilyTypeDefs = CurrentFamily.Types;
                CurrentFamilyType = CurrentFamily.Types[0];
            }
        }




        /// <summary>
        /// Builds the family list for the element's kind, then selects the matching family and
        /// type, in that order, because selecting the type triggers the grid rebuild. Host objects
        /// use every type of their category; stairs and railings use every type whose category name
        /// matches; mullions, panels and other family instances use the families of the same
        /// category. With no matching family or type the selection stays null and the grids stay
        /// empty.
        /// </summary>
        private void ParseSelectedElement(Element element)
        {
            if (element == null)
            {
                return;
            }

            Document doc = element.Document;
            if (element.IsSupportedSystemFamily())
            {
                // some system families and instances match.
                // such as walls, floors, ceilings.
                // currently only a few system families that do not match are supported.
                // string Stairs and Railing.
                ElementId elemTypeId = element.GetTypeId();
                // The element's type must resolve to an ElementType for any system-family branch
                // to run.
                ElementType elemType = doc.GetElement(elemTypeId) as ElementType;
                if (elemType != null)
                {
                    if (element is HostObject)
                    {
                        _familyDefs = CreateFamilyDefsForSystemFamily(elemType);
                        CurrentFamily = FamilyDefs.FirstOrDefault(f => f.FamilyName.Equals(elemType.GetFamilyName()));
                        if (CurrentFamily != null)
                        {
                            // Written to the backing field, so no FamilyTypeDefs notification is
                            // raised here. The CurrentFamilyType assignment that follows fills the
                            // grids.
                            _familyTypeDefs = CurrentFamily.Types;
                            CurrentFamilyType = CurrentFamily.Types.FirstOrDefault(t => t.TypeName.Equals(elemType.Name));
                        }
                    }
                    else 
                    {
                        // The stairs, railing and mullion/panel cases are tested one after
                        // another, not as else branches. An element that is none of these kinds
                        // leaves the family list and selections unchanged.
                        Stairs stairs = element as Stairs;
                        if (stairs != null)
                        {
                            ElementId stairsTypeId = stairs.GetTypeId();
                            StairsType stairsType = doc.GetElement(stairsTypeId) as StairsType;
                            _familyDefs = CreateFamilyDefsForSystemElement(stairsType);
                            // Matched by the family name of elemType, the same type element that
                            // stairsType was read from.
                            CurrentFamily = FamilyDefs.FirstOrDefault(f => f.FamilyName.Equals(elemType.GetFamilyName()));
                            if (CurrentFamily != null)
                            {
                                _familyTypeDefs = CurrentFamily.Types;
                                CurrentFamilyType = CurrentFamily.Types.FirstOrDefault(t => t.TypeName.Equals(elemType.Name));
                            }
                        }

                        Railing railing = element as Railing;
                        if (railing != null)
                        {
                            ElementId railingTypeId = railing.GetTypeId();
                            RailingType railingType = doc.GetElement(railingTypeId) as RailingType;
                            _familyDefs = CreateFamilyDefsForSystemElement(railingType);
                            CurrentFamily = FamilyDefs.FirstOrDefault(f => f.FamilyName.Equals(elemType.GetFamilyName()));
                            if (CurrentFamily != null)
                            {
                                _familyTypeDefs = CurrentFamily.Types;
                                CurrentFamilyType = CurrentFamily.Types.FirstOrDefault(t => t.TypeName.Equals(elemType.Name));
                            }
                        }

                        // Mullions and panels are family instances, so this cast holds and they
                        // use the family-instance builder.
                        if (element is Mullion || element is Panel)
                        {
                            FamilyInstance famInst = (FamilyInstance)element;
                            _familyDefs = CreateFamilyDefsForFamilyInstance(famInst);
                            CurrentFamily = FamilyDefs.FirstOrDefault(f => f.FamilyName.Equals(famInst.Symbol.Family.Name));
                            if (CurrentFamily != null)
                            {
                                _familyTypeDefs = CurrentFamily.Types;
                                CurrentFamilyType = CurrentFamily.Types.FirstOrDefault(t => t.TypeName.Equals(famInst.Symbol.Name));
                            }
                        }
                    }
                }
            }
            else
            {
                // Outside the supported system families, only family instances are parsed; any
                // other element leaves the selections unchanged.
                FamilyInstance fInst = element as FamilyInstance;
                if (fInst != null)
                {
                    _familyDefs = CreateFamilyDefsForFamilyInstance(fInst);
                    CurrentFamily = FamilyDefs.FirstOrDefault(f => f.FamilyName.Equals(fInst.Symbol.Family.Name));
                    if (CurrentFamily != null)
                    {
                        _familyTypeDefs = CurrentFamily.Types;
                        CurrentFamilyType = CurrentFamily.Types.FirstOrDefault(t => t.TypeName.Equals(fInst.Symbol.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Groups every element type in the category of the given type into family and type
        /// entries, keyed by family name and type name so that a repeated name is added once. Each
        /// type entry gets the elements returned by GetSysFamElementsInType. Types are then sorted
        /// by name within each family, and families by name. Example: types "Generic 200" and
        /// "Exterior 300" of family "Basic Wall" give one family listing "Exterior 300", then
        /// "Generic 200".
        /// </summary>
        private List<FamilyDef> CreateFamilyDefsForSystemFamily<T>(T type) where T : ElementType
        {
            List<FamilyDef> familyDefs = new List<FamilyDef>();
            Document doc = type.Document;
            // The category id's integer value is cast to BuiltInCategory, so the category must be
            // a built-in one for the collector filter to match.
            BuiltInCategory builtInCategory = (BuiltInCategory)type.Category.Id.IntegerValue;
            List<ElementType> types = new FilteredElementCollector(doc).OfCategory(builtInCategory).OfClass(typeof(ElementType)).Cast<ElementType>().ToList();
            // At the call in ParseSelectedElement, T is inferred as ElementType, so the cast this
            // foreach performs on each collected item does not narrow.
            foreach (T t in types)
            {
                FamilyDef familyDef = familyDefs.FirstOrDefault(f => f.FamilyName.Equals(t.GetFamilyName()));
                if (familyDef == null)
                {
                    familyDef = new FamilyDef();
                    familyDef.FamilyName = t.GetFamilyName();
                    familyDef.Types = new List<FamilyTypeDef>();
                    familyDefs.Add(familyDef);
                }

                List<FamilyTypeDef> typeDefs = familyDef.Types;
                FamilyTypeDef familyType = typeDefs.FirstOrDefault(fType => fType.TypeName.Equals(t.Name));
                if (familyType == null)
                {
                    familyType = new FamilyTypeDef();
                    familyType.TypeName = t.Name;
                    familyType.ElementsInType = t.GetSysFamElementsInType<T>();
                    familyDef.Types.Add(familyType);
                }
            }

            foreach (FamilyDef fam in familyDefs)
            {
                List<FamilyTypeDef> typeList = fam.Types;
                fam.Types = typeList.OrderBy(t => t.TypeName).ToList();
            }

            // A single family is left as it is, since sorting it cannot change the order.
            if (familyDefs.Count > 1)
            {
                familyDefs = familyDefs.OrderBy(f => f.FamilyName).ToList();
            }
            return familyDefs;
        }

        /// <summary>
        /// Builds the family list for stairs and railings; null or any other type gives an empty
        /// list. Types are collected from the active document by matching category name, skipping
        /// types without a category. Each type entry lists the elements of that category whose type
        /// id equals the type's id. Entries are de-duplicated by name and sorted in the same way as
        /// in CreateFamilyDefsForSystemFamily.
        /// </summary>
        private List<FamilyDef> CreateFamilyDefsForSystemElement<T>(T elemType) where T : ElementType
        {
            List<FamilyDef> familyDefs = new List<FamilyDef>();

            // && binds tighter than ||, so this reads "null, or neither a stairs type nor a
            // railing type".
            if (elemType == null || elemType is StairsType == false && elemType is RailingType == false)
                return familyDefs;

            Document doc = elemType.Document;
            List<ElementType> types = new FilteredElementCollector(CachedDoc).OfClass(typeof(ElementType)).Cast<ElementType>().Where(e => e.Category is object).
                Where(e => e.Category.Name.Equals(elemType.Category.Name)).ToList();
            foreach (var t in types)
            {
                string famName = t.GetFamilyName();
                string typeName = t.Name;

                //check on whether we have this type already. 
                //the list below contains fam def, type def, elements for both parent and nested items - so, the normal drill down does not work here
                //since the 'given' fam name would be the actual element instance types and not the stairs/railing family and types
                FamilyDef familyDef = familyDefs.FirstOrDefault(f => f.FamilyName.Equals(famName));
                if (familyDef == null)
                {
                    familyDef = new FamilyDef();
                    familyDef.FamilyName = famName;
                    familyDef.Types = new List<FamilyTypeDef>();
                    familyDefs.Add(familyDef);
                }

                List<FamilyTypeDef> typeDefs = familyDef.Types;
                BuiltInCategory cat = (BuiltInCategory)t.Category.Id.IntegerValue;
                // Elements are matched to the type by comparing the integer values of their type
                // id and the type's id. The list is built before the duplicate-name check, so it
                // is only kept when the type entry is new.
                List<Element> eInType = new FilteredElementCollector(doc).OfCategory(cat).Where(e => e.GetTypeId().IntegerValue == t.Id.IntegerValue).ToList();
                FamilyTypeDef familyType = typeDefs.FirstOrDefault(fType => fType.TypeName.Equals(typeName));
                if (familyType == null)
                {
                    familyType = new FamilyTypeDef();
                    familyType.TypeName = typeName;
                    familyType.ElementsInType = eInType;
                    familyDef.Types.Add(familyType);
                }
            }

            foreach (FamilyDef fam in familyDefs)
            {
                List<FamilyTypeDef> typeList = fam.Types;
                fam.Types = typeList.OrderBy(t => t.TypeName).ToList();
            }

            if (familyDefs.Count > 1)
            {
                familyDefs = familyDefs.OrderBy(f => f.FamilyName).ToList();
            }
            return familyDefs;
        }
        /// <summary>
        /// Create a list of: Family Defs (with fams in categories)
        /// From the Family Defn - > Create a list of Fam Type Defn from Symbols in Family
        /// From Fam Type Defn -> keep builing Lists of elements based on a desired filter parameter
        /// </summary>
        private List<FamilyDef> CreateFamilyDefsForFamilyInstance(Element element)
        {
            List<FamilyDef> familyDefs = new List<FamilyDef>();

            if (element == null)
                return familyDefs;

            FamilyInstance familyInstance = element as FamilyInstance;
            if (familyInstance == null)
                return familyDefs;

            FamilySymbol fSym = familyInstance.Symbol;
            Autodesk.Revit.DB.Family fam = fSym.Family;
            if (fam != null)
            {
                // Every family returned here gets an entry, even one with no symbols. Each symbol
                // then becomes a type entry holding the instances returned by
                // GetFamilyInstanceInType.
                List<Element> families = fam.GetFamiliesInCategory();
                if (families.Any())
                {
                    foreach (Autodesk.Revit.DB.Family famDef in families)
                    {
                        // The lookup by name keeps one entry per family name, so a second family
                        // with the same name adds its symbols to the first one's entry.
                        FamilyDef familyDef = familyDefs.FirstOrDefault(f => f.FamilyName.Equals(famDef.Name));
                        if (familyDef == null)
                        {
                            familyDef = new FamilyDef();
                            familyDef.FamilyName = famDef.Name;
                            familyDef.Types = new List<FamilyTypeDef>();
                            familyDefs.Add(familyDef);
                        }

                        List<FamilyTypeDef> typeDefs = familyDef.Types;
                        List<FamilySymbol> famSymbols = famDef.GetFamilySymbols();
                        foreach (FamilySymbol famSym in famSymbols)
                        {
                            FamilyTypeDef familyType = typeDefs.FirstOrDefault(fType => fType.TypeName.Equals(famSym.Name));
                            if (familyType == null)
                            {
                                familyType = new FamilyTypeDef();
                                familyType.TypeName = famSym.Name;
                                familyType.ElementsInType = famSym.GetFamilyInstanceInType();
                                familyDef.Types.Add(familyType);
                            }
                        }
                    }
                }
            }

            // Types are sorted by name within each family, then families by name when there is
            // more than one.
            foreach (FamilyDef famDef in familyDefs)
            {
                List<FamilyTypeDef> typeList = famDef.Types;
                famDef.Types = typeList.OrderBy(t => t.TypeName).ToList();
            }

            if (familyDefs.Count > 1)
            {
                familyDefs = familyDefs.OrderBy(f => f.FamilyName).ToList();
            }
            return familyDefs;
        }
        /// <summary>
        /// Create typeDefs - used by family instances only
        /// </summary>
        /// <param name="element"></param>
        private void CreateTypeDefsForFamilyInstance(Element element, bool addToNestedTypeDefs)
        {
            FamilyInstance famInst = element as FamilyInstance;
            if (famInst == null)
                return;

            // A fresh list is filled and then appended, so name matching for the instance and its
            // materials happens only within this call. Two calls whose parts share a material
            // therefore add two separate entries for it to the target list.
            // CreateTypeDefsForWallChilds calls this once per distinct mullion or panel name.
            List<FamilyTypeDef> targetTypeDefsList = new List<FamilyTypeDef>();
            FamilyTypeDef parentTypeDef = CreateTypeDefsForElement(element, ref targetTypeDefsList);
            if (parentTypeDef != null)
            {
                // Plain materials are added before paint materials, so in the grid a part's row is
                // followed by its plain material rows and then its paint material rows.
                CreateTypeDefForMaterials(famInst, parentTypeDef, ref targetTypeDefsList, false);
                CreateTypeDefForMaterials(famInst, parentTypeDef, ref targetTypeDefsList, true);
            }

            // The flag decides which grid the entries end up in: true for parts reached through a
            // curtain grid, false for the element itself.
            if (addToNestedTypeDefs)
            {
                FamilyTypeDefsForNestedItem.AddRange(targetTypeDefsList);
            }
            else
            {
                FamilyTypeDefsForParentItem.AddRange(targetTypeDefsList);
            }
        }
        /// <summary>
        /// Create nested typeDefs (used by family instances only)
        /// </summary>
        /// <param name="element"></param>
        private void CreateTypeDefsForSubElementsInFamInst(Element element)
        {
            FamilyInstance famInst = element as FamilyInstance;
            if (famInst == null)
                return;

            // Walks subcomponents depth first, adding each one to the shared nested list, where
            // entries with the same element name merge: two nested instances named "Shelf" give
            // one entry listing both. A subcomponent that is not a family instance is skipped
            // together with its own subcomponents.
            ICollection<ElementId> subCompIds = famInst.GetSubComponentIds();
            if (subCompIds.Any())
            {
                Document doc = famInst.Document;
                foreach (var id in subCompIds)
                {
                    FamilyInstance fi = doc.GetElement(id) as FamilyInstance;
                    if (fi != null)
                    {
                        // Passing the field by ref writes straight into the list instance that
                        // AddElementsToNestedGridDataSrc later reads.
                        FamilyTypeDef parentTypeDef = CreateTypeDefsForElement(fi, ref _familyTypeDefsForNestedItem);
                        if (parentTypeDef != null)
                        {
                            CreateTypeDefForMaterials(fi, parentTypeDef, ref _familyTypeDefsForNestedItem, false);
                            CreateTypeDefForMaterials(fi, parentTypeDef, ref _familyTypeDefsForNestedItem, true);
                        }

                        //we could also get here recursively.
                        ICollection<ElementId> subCompIdsInner = fi.GetSubComponentIds();
                        if (subCompIdsInner.Any())
                        {
                            // lists the subcomponents of fi, and theirs in turn
                            CreateTypeDefsForSubElementsInFamInst(fi);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// typeDef = treeview type (with parent name)
        /// </summary>
        /// <param name="hostObj"></param>
        /// <param name="targetTypeDefs"></param>
        private void CreateTypeDefsForParentItemForHostObj(HostObject hostObj, List<FamilyTypeDef> targetTypeDefs = null)
        {
            // Only supported system-family hosts are handled. Entries go to the parent list unless
            // another list is given; stacked-wall members pass the nested list.
            if (hostObj == null || hostObj.IsSupportedSystemFamily() == false)
                return;

            List<FamilyTypeDef> targetTypeDefsList = _familyTypeDefsForParentItem;
            if (targetTypeDefs != null)
                targetTypeDefsList = targetTypeDefs;

            FamilyTypeDef parentTypeDef = CreateTypeDefsForElement(hostObj, ref targetTypeDefsList);
            if (parentTypeDef != null)
            {
                CreateTypeDefForMaterials(hostObj, parentTypeDef, ref targetTypeDefsList, false);
                CreateTypeDefForMaterials(hostObj, parentTypeDef, ref targetTypeDefsList, true);
            }
        }
        /// <summary>
        /// typeDef = treeview type (with parent name)
        /// </summary>
        /// <param name="element"></param>
        private void CreateTypeDefsForParentItemForSystemElement(Element element)
        {
            // Accepts only stairs and railings. Material parameters of the element's type add
            // entries named with the bare material name, without the "Material " prefix that
            // CreateTypeDefForMaterials adds. Paint materials are added afterwards with the paint
            // prefix.
            if (element == null || element is Stairs == false && element is Railing == false)
                return;

            FamilyTypeDef parentTypeDef = CreateTypeDefsForElement(element, ref _familyTypeDefsForParentItem);
            if (parentTypeDef != null)
            {
                Document doc = element.Document;
                ElementId Id = element.GetTypeId();
                ElementType elType = doc.GetElement(Id) as ElementType;
                if (elType != null)
                {
                    foreach (Parameter param in elType.Parameters)
                    {
                        // Only writable parameters that have a value are read, so read-only or
                        // unset material parameters add no entry.
                        if (param.HasValue && param.IsReadOnly == false)
                        {
                            if (param.Definition.ParameterType == ParameterType.Material)
                            {
                                ElementId mId = param.AsElementId();
                                if (mId != ElementId.InvalidElementId)
                                {
                                    var material = doc.GetElement(mId) as Material;
                                    if (material != null)
                                    {
                                        // A material with a null name is listed as "Material".
                                        // Entries with the same name merge, and each occurrence of
                                        // the material is added to that entry's elements.
                                        string matName = material.Name ?? "Material";
                                        FamilyTypeDef typeDef = _familyTypeDefsForParentItem.FirstOrDefault(fType => fType.TypeName.Equals(matName));
                                        if (typeDef == null)
                                        {
                                            typeDef = new FamilyTypeDef();
                                            typeDef.TypeName = matName;
                                            typeDef.ParentTypeDef = parentTypeDef;
                                            typeDef.ElementsInType = new List<Element>();
                                            _familyTypeDefsForParentItem.Add(typeDef);
                                        }

                                        typeDef.ElementsInType.Add(material);
                                    }
                                }
                            }
                        }
                    }
                }
                // Here plain materials come only from the type's parameters; the true argument
                // adds only the paint materials.
                CreateTypeDefForMaterials(element, parentTypeDef, ref _familyTypeDefsForParentItem, true); //add paint materials
            }
        }
        /// <summary>
        /// typeDef = treeview typeName for given element
        /// </summary>
        /// <param name="element"></param>
        /// <param name="targetTypeDefs"></param>
        /// <returns></returns>
        private FamilyTypeDef CreateTypeDefsForElement(Element element, ref List<FamilyTypeDef> targetTypeDefs)
        {
            // Finds or creates the entry named after the element and adds the element to it, so
            // one entry can collect several elements that share a name. Every entry this returns
            // holds at least one element, which the grid builders rely on when they take
            // ElementsInType.FirstOrDefault(). Null arguments return null and add nothing.
            if (element == null || targetTypeDefs == null)
                return null;
            
            string typeName = element.Name;
            FamilyTypeDef parentTypeDef = targetTypeDefs.FirstOrDefault(fType => fType.TypeName.Equals(typeName));
            if (parentTypeDef == null)
            {
                parentTypeDef = new FamilyTypeDef();
                parentTypeDef.TypeName = typeName;
                parentTypeDef.ElementsInType = new List<Element>();
                targetTypeDefs.Add(parentTypeDef);
            }

            var elementsInType = parentTypeDef.ElementsInType;
            elementsInType.Add(element);
            return parentTypeDef;
        }

        /// <summary>
        ///  typeDef = treeview typeName for given element materials
        /// </summary>
        /// <param name="element"></param>
        /// <param name="parentTypeDef"></param>
        /// <param name="targetTypeDefs"></param>
        /// <param name="isPaintMaterial"></param>
        private void CreateTypeDefForMaterials(Element element, FamilyTypeDef parentTypeDef, ref List<FamilyTypeDef> targetTypeDefs, bool isPaintMaterial)
        {
            if (element == null || targetTypeDefs == null)
                return;
            
            Document doc = element.Document;
            // Adds one entry per material id, named with the prefix plus the material name; a
            // paint material "Oak" becomes "Material-As Paint-Oak". An existing entry keeps the
            // parent it was created with and only gains another material element. Ids that do not
            // resolve to a Material are skipped.
            var matIds = !isPaintMaterial ? element.GetMaterialIds() : element.GetMaterialsAsPaintIdsFromAllElements();
            string matStr = string.Empty;
            if (isPaintMaterial)
            {
                matStr = MATERIALASPAINT;
            }
            else
            {
                matStr = MATERIAL;
            }
            foreach (var id in matIds)
            {
                var material = doc.GetElement(id) as Material;
                if (material != null)
                {
                    string matName = material.Name ?? "Material";
                    matName = matStr + matName;
                    FamilyTypeDef typeDef = targetTypeDefs.FirstOrDefault(fType => fType.TypeName.Equals(matName));
                    if (typeDef == null)
                    {
                        typeDef = new FamilyTypeDef();
                        typeDef.TypeName = matName;
                        typeDef.ParentTypeDef = parentTypeDef;
                        typeDef.ElementsInType = new List<Element>();
                        targetTypeDefs.Add(typeDef);
                    }
                    typeDef.ElementsInType.Add(material);
                }
            }
        }

        /// <summary>
        /// Helper method to add all property values we need from Parent levels (wall, walltype etc.)
        /// </summary>
        /// <param name="element"></param>
        private void PopulateElementData(Element element)
        {
            if (element == null)
            {
                return;
            }

            // Each system-family branch returns once it has handled the element. A supported
            // element that matches none of these branches falls through to the family-instance
            // test below.
            if (element.IsSupportedSystemFamily())
            {
                //wall can be normal (no specific kind), curtain, stacked wall
                //curtain walls have grids with mullions, panels as children
                //stacked walls have wall types as children
                Wall wall = element as Wall;
                if (wall != null)
                {
                    // A stacked wall adds its own entry to the parent list and its member walls to
                    // the nested list. Any wall, stacked or not, also adds its curtain mullions
                    // and panels to the nested list when it has a curtain grid.
                    WallType wallType = wall.WallType;
                    if (wallType.Kind == WallKind.Stacked)
                    {
                        CreateTypeDefsForParentItemForHostObj(wall, null);	//do top wall properties
                        CreateTypeDefsForStackedWalls(wall);				//do child walls properties
                    }
                    else
                    {
                        CreateTypeDefsForParentItemForHostObj(wall, null);	//do top wall properties
                    }

                    //if we have curtain grids do the child walls
                    CurtainGrid grid = wall.CurtainGrid;
                    if (grid != null)
                    {
                        CreateTypeDefsForWallChilds(wall);	//mullion and panels
                    }

                    return;
                }

                // Other host objects, such as floors, ceilings and roofs, get only their own entry
                // and materials, in the parent list.
                HostObject hostObj = element as HostObject;
                if (hostObj != null)
                {
                    CreateTypeDefsForParentItemForHostObj(hostObj, null);
                    return;
                }

                if (element is Stairs || element is Railing)
                {
                    CreateTypeDefsForParentItemForSystemElement(element);
                    return;
                }

                // Mullions and panels selected directly go into the parent list, unlike those
                // reached through a curtain wall, which go into the nested list.
                if (element is Mullion || element is Panel)
                {
                    CreateTypeDefsForFamilyInstance(element, false);
                    return;
                }
            }

            //for item in tree - walls, floors, ceilings, roofs, stairs (element type based), railings (element type based)
            //also mullions and panels
            if (element is FamilyInstance)
            {
                CreateTypeDefsForFamilyInstance(element, false);
                //for item in tree - furniure stuff (e.g Casework shelves - group matches element name)
                CreateTypeDefsForSubElementsInFamInst(element);
            }
        }

        /// <summary>
        /// Adds one mullion and one panel per distinct name to the nested list. Only the first
        /// element with each name is passed on, so its entry holds that single element even when
        /// the grid has many parts of the same kind.
        /// </summary>
        private void CreateTypeDefsForWallChilds(Wall wall)
        {
            if (wall == null)
                return;

            CurtainGrid grid = wall.CurtainGrid;
            if (grid == null)
                return;

            Document doc = wall.Document;
            List<string> mullionNamesInWall = new List<string>();
            ICollection<ElementId> mullionIds = grid.GetMullionIds();
            foreach (var id in mullionIds)
            {
                var mull = doc.GetElement(id) as Mullion;
                if (mull != null)
                {
                    if (!mullionNamesInWall.Contains(mull.Name))
                    {                       
                        mullionNamesInWall.Add(mull.Name);
                        CreateTypeDefsForFamilyInstance(mull, true);
                    }
                }
            }

            // The name list is cleared between mullions and panels, so a panel that shares a
            // mullion's name is still added.
            mullionNamesInWall.Clear();
            ICollection<ElementId> panelIds = grid.GetPanelIds();
            foreach (var id in panelIds)
            {
                var pan = doc.GetElement(id) as Panel;
                if (pan != null)
                {
                    if (!mullionNamesInWall.Contains(pan.Name))
                    {
                        mullionNamesInWall.Add(pan.Name);
                        CreateTypeDefsForFamilyInstance(pan, true);
                    }
                }
            }
        }

        /// <summary>
        /// Each member wall goes into the nested list through
        /// CreateTypeDefsForParentItemForHostObj, so members with the same name share one entry.
        /// </summary>
        private void CreateTypeDefsForStackedWalls(Wall wall)
        {
            if (wall == null || wall.IsStackedWall == false)
                return;

            Document doc = wall.Document;
            IList<ElementId> ids = wall.GetStackedWallMemberIds();
            foreach (var id in ids)
            {
                Wall wallChild = doc.GetElement(id) as Wall;
                if (wallChild != null)
                {
                    CreateTypeDefsForParentItemForHostObj(wallChild, FamilyTypeDefsForNestedItem);
                }
            }
        }

        /// <summary>
        /// Copies values into the selected row only; no Revit element is changed here. Does nothing
        /// when no row is selected.
        /// </summary>
        public override void UpdateSelectedTaggingItem(string url, string manufacturer, string model)
        {
            if (SelectedTaggingItem == null)
                return;

            SelectedTaggingItem.Manufacturer = manufacturer;
            SelectedTaggingItem.Model = model;
            SelectedTaggingItem.URL = url;
        }

        /// <summary>
        /// Rebuilds both grids for the current type, so the values read from the model are read
        /// again.
        /// </summary>
        public override void UpdateProductTagEditorGrid()
        {
            UpdateTaggingItemList(_currentFamilyTypeDef);
        }

        /// <summary>
        /// Clears all four lists in place, then rebuilds them from the type's first element only.
        /// The type's other elements affect the grids only through the quantity calculations, which
        /// use CurrentFamilyType. HasSharedFamilies is reset first, so it is false for an empty
        /// type and reflects the nested grid after a rebuild.
        /// </summary>
        private void UpdateTaggingItemList(FamilyTypeDef famTypeDef)
        {
            if (famTypeDef == null)
                return;

            TaggingItemGridSrc.Clear();
            SharedFamiliesGridSrc.Clear();
            HasSharedFamilies = false;
            _familyTypeDefsForParentItem.Clear();
            _familyTypeDefsForNestedItem.Clear();
            // An empty type still refreshes the grids, so they show the cleared lists.
            if (!famTypeDef.ElementsInType.Any())
            {
                RefreshProductTAGEditor(); //nothing in the list. probably clicked on a parent with no children. Just clear it.
                return;
            }

            Element element = famTypeDef.ElementsInType.FirstOrDefault();
            if (element != null) 
            {
                PopulateElementData(element);
                AddElementDataToGridDataSrc();

                   
                // Reads the field that AddElementsToNestedGridDataSrc has just filled.
                HasSharedFamilies = _sharedFamilyGridSrc.Any();

                RefreshProductTAGEditor();
            }
        }

        private void RefreshProductTAGEditor()
        {
            // Items.Refresh makes each grid read its bound list again, which is needed because the
            // lists are changed in place.
            DeleteCustomPropsUC prodTagEditorUC = _parentWindow.Content as DeleteCustomPropsUC;
            if (prodTagEditorUC != null)
            {
                prodTagEditorUC.TaggingItemDataGrid.Items.Refresh();
                prodTagEditorUC.NestedTaggingDataGrid.Items.Refresh();
            }
        }


        /// <summary>
        /// Each row builder runs only when its entry list has items, so an empty list leaves its
        /// grid empty.
        /// </summary>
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
        /// Turns each parent entry into one row, in entry order. Material rows read manufacturer,
        /// model and URL from the material; other rows read them from the type of the entry's first
        /// element. Rows for stacked wall types are marked not editable. Every entry holds at least
        /// one element, so typeElem is not null here.
        /// </summary>
        private void AddElementToTaggingGridDataSrc()
        {
            SortedList<string, string> areaList = null;
            foreach (var famTypeDef in FamilyTypeDefsForParentItem)
            {
                Element typeElem = famTypeDef.ElementsInType.FirstOrDefault();
                bool isMaterial = typeElem is Material;
                string category = typeElem.GetCategoryName();
                string itemName = string.Empty;
                string itemManufacturer = string.Empty;
                string itemModel = string.Empty;
                string itemUrl = string.Empty;
                object qty = null;
                bool isEditable = true;
                bool isPaintMaterial = false;
                if (isMaterial)
                {
                    Material material = (Material)typeElem;
                    itemName = material.Name ?? "Material";
                    itemManufacturer = material.GetElementStrParamValue(AlviRo.ProductManufacturer);
                    itemModel = material.GetElementStrParamValue(AlviRo.ProductModel);
                    itemUrl = material.GetSweetUrlValue();
                    if (famTypeDef.TypeName.StartsWith(MATERIALASPAINT) == true)
                    {
                        isPaintMaterial = true;
                        // Paint areas are computed once, at the first paint row, and reused for
                        // every later paint row. The row's parent entry is passed in; that entry
                        // has no parent of its own, so CalculatePaintMaterialArea measures the
                        // elements of CurrentFamilyType.
                        if (areaList == null)
                        {
                            areaList = CalculatePaintMaterialArea(famTypeDef.ParentTypeDef);
                        }
                        // A paint material missing from the area list, for example because its
                        // total was zero, leaves the quantity null.
                        if (areaList != null && !string.IsNullOrEmpty(material.Name) && areaList.ContainsKey(material.Name))
                        {
                            qty = areaList[material.Name];
                        }
                    }
                    else
                    {
                        // No entry is passed, so the material's area is measured on elements named
                        // like the first element of CurrentFamilyType.
                        qty = CalculateQuantity(material);
                    }

                }
                else
                {
                    Document doc = typeElem.Document;
                    ElementId id = typeElem.GetTypeId();
                    ElementType elType = doc.GetElement(id) as ElementType;
                    if (elType != null)
                    {
                        itemName = elType.Name;
                        itemManufacturer = elType.GetElementStrParamValue(AlviRo.ProductManufacturer);
                        itemModel = elType.GetElementStrParamValue(AlviRo.ProductModel);
                        itemUrl = elType.GetSweetUrlValue();
                        // Also measured on CurrentFamilyType, not on this row's entry. For a door
                        // type with 4 placed instances of its symbol, the quantity is 4.
                        qty = CalculateQuantity(elType);
                        WallType wallType = elType as WallType;
                        if (wallType != null)
                        {
                            if (wallType.Kind == WallKind.Stacked)
                            {
                                isEditable = false;
                            }
                        }

                    }

                }

                var taggingItem = new TaggingItem()
                {
                    Category = category,
                    Name = itemName,
                    URL = itemUrl,
                    Manufacturer = itemManufacturer,
                    Model = itemModel,
                    Quantity = qty,
                    IsMaterial = isMaterial,
                    IsPaintMaterial = isPaintMaterial,
                    IsEditable = isEditable
                };

                TaggingItemGridSrc.Add(taggingItem);
            }
        }

        /// <summary>
        /// Builds nested rows in the same way as the main grid, but passes each row's entry to the
        /// quantity calculations, so areas and counts refer to that nested part. currFamilyTypeDef
        /// tracks the last non-material entry. Paint areas are recomputed when none exist yet, or
        /// when a paint row's parent differs from that entry. Nested rows are always editable.
        /// </summary>
        private void AddElementsToNestedGridDataSrc()
        {
            FamilyTypeDef currFamilyTypeDef = null;
            SortedList<string, string> areaList = null;
            foreach (var famTypeDef in FamilyTypeDefsForNestedItem)
            {
                string itemName = string.Empty;
                string itemManufacturer = string.Empty;
                string itemModel = string.Empty;
                string itemUrl = string.Empty;
                object qty = null;
                bool isEditable = true;
                bool isPaintMaterial = false;
                Element typeElem = famTypeDef.ElementsInType.FirstOrDefault();
                string category = typeElem.GetCategoryName();
                bool isMaterial = typeElem is Material;
                if (isMaterial)
                {
                    Material material = (Material)typeElem;
                    itemName = material.Name ?? "Material";
                    itemManufacturer = material.GetElementStrParamValue(AlviRo.ProductManufacturer);
                    itemModel = material.GetElementStrParamValue(AlviRo.ProductModel);
                    itemUrl = material.GetSweetUrlValue();
                    if (famTypeDef.TypeName.StartsWith(MATERIALASPAINT) == true)
                    {
                        isPaintMaterial = true;
                        if ((areaList == null || famTypeDef.ParentTypeDef != currFamilyTypeDef))
                        {
                            // The paint row is passed, so the areas are measured on its parent.
                            areaList = CalculatePaintMaterialArea(famTypeDef);
                        }
                        if (areaList != null && !string.IsNullOrEmpty(material.Name) && areaList.ContainsKey(material.Name))
                        {
                            qty = areaList[material.Name];
                        }
                    }
                    else
                    {
                        // The material's area is measured on the elements named like the first
                        // element of this row's parent entry.
                        qty = CalculateQuantity(material,famTypeDef);
                    }

                }
                else
                {
                    // Remembered so that the following paint rows of this part can decide whether
                    // the area list needs to be rebuilt.
                    currFamilyTypeDef = famTypeDef;
                    Document doc = typeElem.Document;
                    ElementId id = typeElem.GetTypeId();
                    ElementType elType = doc.GetElement(id) as ElementType;
                    if (elType != null)
                    {
                        itemName = elType.Name;
                        itemManufacturer = elType.GetElementStrParamValue(AlviRo.ProductManufacturer);
                        itemModel = elType.GetElementStrParamValue(AlviRo.ProductModel);
                        itemUrl = elType.GetSweetUrlValue();
                        // For a wall member, the area is summed over this entry's elements; for a
                        // mullion or panel, the count is of all instances of its symbol.
                        qty = CalculateQuantity(elType,famTypeDef);

                    }

                }


                var taggingItem = new TaggingItem()
                {
                    Category = category,
                    Name = itemName,
                    URL = itemUrl,
                    Manufacturer = itemManufacturer,
                    Model = itemModel,
                    Quantity = qty,
                    IsMaterial = isMaterial,
                    IsPaintMaterial = isPaintMaterial,
                    IsEditable = isEditable
                };

                SharedFamiliesGridSrc.Add(taggingItem);
            }
        }

        /// <summary>
        /// Returns a formatted area string for walls, roofs, ceilings and floors or their types, a
        /// length string for railing types, and a material area string for materials. Any other
        /// element gives the boxed count of instances that share the symbol of the reference
        /// entry's first element. Elements that are not family instances, such as stairs, give
        /// null.
        /// </summary>
        private object CalculateQuantity(Element element, FamilyTypeDef curTypeDef = null)
        {
            if (element is Autodesk.Revit.DB.Wall || element is Autodesk.Revit.DB.WallType ||
                    element is Autodesk.Revit.DB.RoofBase || element is Autodesk.Revit.DB.RoofType ||
                    element is Autodesk.Revit.DB.Ceiling || element is Autodesk.Revit.DB.CeilingType ||
                    element is Autodesk.Revit.DB.Floor || element is Autodesk.Revit.DB.FloorType)
            {
                // The area is taken from the given entry, or from the current family type when
                // none is given.
                return CalcWallCeilingRoofArea(curTypeDef);
            }
            else if (element is RailingType)
            {
                // Null is passed, so railing lengths always come from CurrentFamilyType, in either
                // grid.
                return CalculateLength<Railing>(null);
            }
            else if (element is Material)  //paint materials calculated in 'AddElementToTaggingGridDataSrc()'
            {
                return CalculateMaterialArea((Material)element, curTypeDef);
            }

            object val = null;

            // With no entry given, CurrentFamilyType is used, and it must be set at that point.
            FamilyTypeDef typeDef = curTypeDef ?? CurrentFamilyType;
            if (typeDef.ElementsInType.Any())
            {
                //doors, windows, furniture, casework
                Element parentElement = typeDef.ElementsInType[0];
                FamilyInstance famInst = parentElement as FamilyInstance;
                if (famInst != null)
                {
                    List<Element> elemsInType = famInst.Symbol.GetFamilyInstanceInType();
                    val = elemsInType.Count;
                }
            }
            return val;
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
        /// Sums the "Area" parameter of each host object in the entry, in internal units; non-host
        /// elements and missing parameters are skipped. The sum is rounded to two places, converted
        /// to the document's display units and formatted with the unit label. Example: 107.639 ft²
        /// rounds to 107.64, which prints as 10.00 in square metres. A zero total gives an empty
        /// string.
        /// </summary>
        private string CalcWallCeilingRoofArea(FamilyTypeDef curTypeDef = null)
        {
            string unitSymbolString = string.Empty;
            double areaVal = 0.0;

            FamilyTypeDef typeDef = curTypeDef ?? CurrentFamilyType;
            foreach (var element in typeDef.ElementsInType)
            {
                HostObject hostObj = element as HostObject;
                if(hostObj != null)
                {
                    Parameter areaParam = hostObj.GetParameter("Area");
                    if (areaParam != null)
                    {
                        areaVal += areaParam.AsDouble();
                    }
                }
            }

            // Display units and the unit symbol come from the active document's area format
            // options.
            FormatOptions fopts = CachedDoc.GetUnitsFormatOptions(UnitType.UT_Area);
            string value = string.Empty;
            if (areaVal != 0)
            {
                areaVal = Math.Round(areaVal, 2);
                areaVal = UnitUtils.ConvertFromInternalUnits(areaVal, fopts.DisplayUnits);
                if (fopts.CanHaveUnitSymbol() && fopts.UnitSymbol != UnitSymbolType.UST_NONE)
                {
                    unitSymbolString = LabelUtils.GetLabelFor(fopts.UnitSymbol);
                }

                // Without a symbol the text ends in a space; F uses the culture's default number
                // of decimals.
                value = String.Format("{0:F} {1}", areaVal, unitSymbolString);
            }

            return value;

        }

        /// <summary>
        /// Measures a material's non-paint area over all placed elements in the reference element's
        /// category whose name equals that element's name. The reference entry is the given entry's
        /// parent, or CurrentFamilyType when there is none. Example: three walls named "Generic
        /// 200", each with 12.5 ft² of the material, sum to 37.5 before conversion. Zero gives an
        /// empty string.
        /// </summary>
        private string CalculateMaterialArea(Material material, FamilyTypeDef curTypeDef = null)
        {
            string value = string.Empty;
            if (material == null)
            {
                return value;
            }

            FamilyTypeDef typeDef = CurrentFamilyType;
            if (curTypeDef != null && curTypeDef.ParentTypeDef != null)
            {
                typeDef = curTypeDef.ParentTypeDef;
            }

            if (!typeDef.ElementsInType.Any())
            {
                return value;
            }

            Document doc = material.Document;
            Element parentElem = typeDef.ElementsInType[0];
            // Matching is by name, so every element of the category with that name counts, not
            // only the elements listed in the entry.
            List<Element> wallElements = new FilteredElementCollector(doc).OfCategoryId(parentElem.Category.Id)
                .WhereElementIsNotElementType().Where(elem => elem.Name.Equals(parentElem.Name)).ToList();
            double area = 0.0;
            foreach (var wall in wallElements)
            {
                area += wall.GetMaterialArea(material.Id, false);
            }

            string unitSymbolString = string.Empty;
            FormatOptions fopts = CachedDoc.GetUnitsFormatOptions(UnitType.UT_Area);
            if (area != 0)
            {
                area = Math.Round(area, 2);
                area = UnitUtils.ConvertFromInternalUnits(area, fopts.DisplayUnits);
                if (fopts.CanHaveUnitSymbol() && fopts.UnitSymbol != UnitSymbolType.UST_NONE)
                {
                    unitSymbolString = LabelUtils.GetLabelFor(fopts.UnitSymbol);
                }

                value = String.Format("{0:F} {1}", area, unitSymbolString);
            }
            return value;
        }

        //key = Material Name, Value = [double]Area
        private SortedList<string, string> CalculatePaintMaterialArea(FamilyTypeDef curTypeDef = null)
        {
            // Sums the paint area per material name over all placed elements of the reference's
            // category that share its first element's name. Each nonzero total is then formatted
            // like CalcWallCeilingRoofArea; zero totals are left out. Same-named materials merge:
            // two walls with 20 ft² of paint "Red" give one "Red" entry of 40 before conversion.
            SortedList<string, string> resultList = new SortedList<string, string>();
            // Uses the parent of the given entry when there is one, and otherwise falls back to
            // the current family type.
            FamilyTypeDef typeDef = CurrentFamilyType;
            if (curTypeDef != null && curTypeDef.ParentTypeDef != null)
            {
                typeDef = curTypeDef.ParentTypeDef;
            }

            if (!typeDef.ElementsInType.Any())
            {
                return resultList;
            }

            Document doc = typeDef.ElementsInType[0].Document;
            Element parentElem = typeDef.ElementsInType[0];
            List<Element> wallElements = new FilteredElementCollector(doc).OfCategoryId(parentElem.Category.Id)
                .WhereElementIsNotElementType().Where(elem => elem.Name.Equals(parentElem.Name)).ToList();
            Dictionary<string, double> matAreaList = new Dictionary<string, double>();	//[String MaterialName, Double Area]
            foreach (var wall in wallElements)
            {
                // The true argument asks for the ids of materials applied as paint.
                ICollection<ElementId> matsAsPaint = wall.GetMaterialIds(true);
                foreach (var id in matsAsPaint)
                {
                    var material = doc.GetElement(id) as Material;
                    if (material != null)
                    {
                        double vol = wall.GetMaterialVolume(material.Id);
                        double area = wall.GetMaterialArea(material.Id, true);
                        // The first occurrence of a name sets its total, and later occurrences add
                        // to it.
                        if (matAreaList.Keys.Contains(material.Name) == false)
                        {
                            matAreaList[material.Name] = area;
                        }
                        else
                        {
                            matAreaList[material.Name] = matAreaList[material.Name] + area;
                        }
                    }
                }
            }

            FormatOptions fopts = CachedDoc.GetUnitsFormatOptions(UnitType.UT_Area);
            string unitSymbolString = string.Empty;
            foreach (var keyvalue in matAreaList) //key = Material Name, Value = [double]Area
            {
                double areaVal = keyvalue.Value;
                if (areaVal != 0)
                {
                    areaVal = Math.Round(areaVal, 2);
                    areaVal = UnitUtils.ConvertFromInternalUnits(areaVal, fopts.DisplayUnits);
                    if (fopts.CanHaveUnitSymbol() && fopts.UnitSymbol != UnitSymbolType.UST_NONE)
                    {
                        // The label is looked up for each value, but it is the same for all of
                        // them, since the format options are read once.
                        unitSymbolString = LabelUtils.GetLabelFor(fopts.UnitSymbol);
                    }
                    string txtVal = String.Format("{0:F} {1}", areaVal, unitSymbolString);
                    resultList[keyvalue.Key] = txtVal;
                }
            }
            return resultList;
        }
        #endregion //Class Helpers

        /// <summary>
        /// Collects the checked rows of both grids first, main grid before nested, and then handles
        /// each one. SelectedTaggingItem is set before the lookup because GetTaggingElement reads
        /// its IsMaterial flag. Each resolved element goes to a new TaggingWebBridge's TagElements
        /// with empty strings for the six text values and DeletePropFeilds as the last flag. Rows
        /// whose element cannot be resolved are skipped.
        /// </summary>
        internal void DeleteCustomProperties()
        {
            List<TaggingItem> deleteList = new List<TaggingItem>();
            if (TaggingItemGridSrc.Any())
            {
                for (int i = 0; i < TaggingItemGridSrc.Count; i++)
                {
                    var taggingItem = TaggingItemGridSrc[i];
                    if (taggingItem.DeleteProps == true)
                    {
                        deleteList.Add(taggingItem);
                    }

                }
            }
            if (SharedFamiliesGridSrc.Any())
            {
                for (int i = 0; i < SharedFamiliesGridSrc.Count; i++)
                {
                    var taggingItem = SharedFamiliesGridSrc[i];
                    if (taggingItem.DeleteProps == true)
                    {
                        deleteList.Add(taggingItem);
                    }
                }
            }

            foreach (var tgItem in deleteList)
            {
                SelectedTaggingItem = tgItem;
                // Rows of the nested grid are looked up among the nested type defs.
                var typeDefs = SharedFamiliesGridSrc.Contains(tgItem) ? FamilyTypeDefsForNestedItem : FamilyTypeDefsForParentItem;
                // A row's Name is its display name: the material name for material rows, or the
                // type name for other rows.
                var taggingElem = GetTaggingElement(typeDefs, tgItem.Name);
                if (taggingElem != null)
                {
                    TaggingWebBridge webBridge = new TaggingWebBridge(CachedUiApp.ActiveUIDocument, taggingElem, this);
                    webBridge.TagElements(CachedDoc, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, taggingElem, false, DeletePropFeilds);
                }
            }
        }

        /// <summary>
        /// Resolves a grid row to an element. For a material row the result is the first element of
        /// the material's parent entry, not the material itself. Returns null when no entry matches
        /// or the matched entry has no elements.
        /// </summary>
        private Element GetTaggingElement(List<FamilyTypeDef> typeDefs, string name)
        {
            Element taggingElem = null;
            // Looks up by suffix so a material row, whose tree name carries a "Material " or
            // "Material-As Paint-" prefix, still matches its bare display name; only entries of
            // the row's kind are searched (material entries have a parent, others none), and the
            // first entry whose name ends with the text wins.
            FamilyTypeDef famTypeDef = typeDefs.FirstOrDefault(t => t.TypeName.EndsWith(name) && (t.ParentTypeDef != null) == SelectedTaggingItem.IsMaterial);
            
            //for materials, we look at the parent list for the parent name - and the child
            if (SelectedTaggingItem.IsMaterial && famTypeDef != null)
            {
                // Example: row "Concrete" finds entry "Material Concrete", whose parent "Generic
                // 200" is looked up by name, and that entry's first wall is returned.
                string parentName = famTypeDef.ParentTypeDef.TypeName;
                famTypeDef = typeDefs.FirstOrDefault(t => t.TypeName.Equals(parentName));
            }

            // The first element of the entry stands in for all the elements listed in it.
            if (famTypeDef != null && famTypeDef.ElementsInType.Any())
            {
                taggingElem = famTypeDef.ElementsInType[0];
            }
            return taggingElem;
        }

    }
}
