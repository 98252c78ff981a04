// Stand-in for the ribbon part of RevitAPIUI and for AdWindows, not Revit's own assemblies: tabs,
// panels and items keep their state so a host or a test can read it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.UI
{
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> _tabs = new Dictionary<string, List<RibbonPanel>>();

        public UIControlledApplication(ControlledApplication controlledApplication)
        {
            ControlledApplication = controlledApplication;
        }

        public ControlledApplication ControlledApplication { get; private set; }

        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.ContainsKey(tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("Tab " + tabName + " already exists.");
            _tabs[tabName] = new List<RibbonPanel>();
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = tabName, Title = tabName });
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            List<RibbonPanel> panels;
            if (!_tabs.TryGetValue(tabName, out panels))
                throw new Autodesk.Revit.Exceptions.ArgumentException("Tab " + tabName + " does not exist.");
            // This stub accepts a second panel with the same name on one tab, unlike Revit, which
            // throws ArgumentException when the panel name already exists on the tab.
            var panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            List<RibbonPanel> panels;
            if (!_tabs.TryGetValue(tabName, out panels))
                throw new Autodesk.Revit.Exceptions.ArgumentException("Tab " + tabName + " does not exist.");
            return new List<RibbonPanel>(panels);
        }

        /// <summary>The tab names in the order they were created (the stand-in's own).</summary>
        public IList<string> TabNames { get { return _tabs.Keys.ToList(); } }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
            Title = name;
            Enabled = true;
            Visible = true;
        }

        public string Name { get; set; }
        public string Title { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (_items.Any(i => i.Name == itemData.Name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("An item named " + itemData.Name + " is already on the panel.");
            RibbonItem item = itemData.CreateItem();
            _items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() { return new List<RibbonItem>(_items); }
    }

    public enum ContextualHelpType { None = 0, Url = 1, ChmFile = 2, ContextId = 3 }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }
        public ContextualHelpType HelpType { get; private set; }
        public string HelpPath { get; set; }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; set; }
        public string ToolTip { get; set; }
        internal abstract RibbonItem CreateItem();
    }

    public abstract class ButtonData : RibbonItemData
    {
        // Images are kept as objects so no WPF type is loaded until one is read.
        internal object _image, _largeImage;

        protected ButtonData(string name, string text) : base(name) { Text = text; }
        public string Text { get; set; }
        public ImageSource Image { get { return (ImageSource)_image; } set { _image = value; } }
        public ImageSource LargeImage { get { return (ImageSource)_largeImage; } set { _largeImage = value; } }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        internal override RibbonItem CreateItem() { return new PushButton(this); }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
        internal override RibbonItem CreateItem() { return new PulldownButton(this); }
    }

    public class TextBoxData : RibbonItemData
    {
        public TextBoxData(string name) : base(name) { }
        internal override RibbonItem CreateItem() { return new TextBox(this); }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ToolTip = data.ToolTip;
            Enabled = true;
            Visible = true;
        }

        public string Name { get; private set; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public ContextualHelp ContextualHelp { get; private set; }
        public void SetContextualHelp(ContextualHelp contextualHelp) { ContextualHelp = contextualHelp; }
    }

    public abstract class RibbonButton : RibbonItem
    {
        private object _image, _largeImage;

        protected RibbonButton(ButtonData data) : base(data)
        {
            ItemText = data.Text;
            _image = data._image;
            _largeImage = data._largeImage;
        }

        public ImageSource Image { get { return (ImageSource)_image; } set { _image = value; } }
        public ImageSource LargeImage { get { return (ImageSource)_largeImage; } set { _largeImage = value; } }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> _buttons = new List<PushButton>();

        internal PulldownButton(PulldownButtonData data) : base(data) { }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = new PushButton(buttonData);
            _buttons.Add(button);
            return button;
        }

        public IList<PushButton> GetItems() { return new List<PushButton>(_buttons); }
    }

    public class TextBox : RibbonItem
    {
        private object _image;

        internal TextBox(TextBoxData data) : base(data) { }

        public string PromptText { get; set; }
        public object Value { get; set; }
        public bool ShowImageAsButton { get; set; }
        public ImageSource Image { get { return (ImageSource)_image; } set { _image = value; } }
        /// <summary>
        /// Nothing in this stub raises EnterPressed, unlike Revit, which raises it when the user
        /// presses Enter in the text box.
        /// </summary>
        public event EventHandler<Events.TextBoxEnterPressedEventArgs> EnterPressed;
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class TextBoxEnterPressedEventArgs : EventArgs
    {
        internal TextBoxEnterPressedEventArgs(UIApplication application) { Application = application; }
        public UIApplication Application { get; private set; }
    }
}

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        private static readonly RibbonControl _ribbon = new RibbonControl();

        public static RibbonControl Ribbon { get { return _ribbon; } }

        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;

        /// <summary>
        /// What the ribbon does once it shows its items after start-up: reports each tab as
        /// initialized (the stand-in's own).
        /// </summary>
        public static void InitializeItems()
        {
            foreach (RibbonTab tab in _ribbon.Tabs.ToList())
            {
                EventHandler<RibbonItemEventArgs> handler = ItemInitialized;
                if (handler != null)
                    handler(null, new RibbonItemEventArgs(tab));
            }
        }
    }

    public class RibbonControl
    {
        private readonly ObservableCollection<RibbonTab> _tabs = new ObservableCollection<RibbonTab>();
        public ObservableCollection<RibbonTab> Tabs { get { return _tabs; } }
    }

    public class RibbonTab
    {
        private bool _isActive;

        public string Id { get; set; }
        public string Title { get; set; }
        public event EventHandler Activated;

        /// <summary>Setting it to true activates the tab, as a click on it does.</summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                if (value && Activated != null)
                    Activated(this, EventArgs.Empty);
            }
        }
    }

    public class RibbonItemEventArgs : EventArgs
    {
        public RibbonItemEventArgs(object item) { Item = item; }
        public object Item { get; private set; }
    }
}
