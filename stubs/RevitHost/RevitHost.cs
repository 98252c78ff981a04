// Stand-in for Revit itself, not Revit: it loads an add-in from its .addin manifest, starts it,
// opens a model file of the Revit API stand-in and runs a command as a ribbon click does, printing
// what the add-in showed and changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitStandIn;

namespace RevitHost
{
    public static class Program
    {
        private const string Usage =
            "usage: RevitHost <manifest.addin> [--model <model.json>] [--select <id,id,...>] [--pick <id|esc>]...\n" +
            "                 [--answer <Ok|Yes|No|Cancel|...>]... [--activate <tab>]... [--run <Full.Class.Name>] [--ribbon]";

        public static int Main(string[] args)
        {
            if (args.Length == 0 || args[0].StartsWith("--"))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Script.Out = Console.Out;
            string model = null, command = null;
            var tabs = new List<string>();
            var selection = new List<ElementId>();
            bool showRibbon = false;
            for (int i = 1; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--model": model = value; i++; break;
                    case "--run": command = value; i++; break;
                    case "--activate": tabs.Add(value); i++; break;
                    case "--select": selection.AddRange(value.Split(',').Select(s => new ElementId(int.Parse(s)))); i++; break;
                    case "--pick": Script.Picks.Enqueue(value == "esc" ? (int?)null : int.Parse(value)); i++; break;
                    case "--answer": Script.TaskDialogAnswers.Enqueue((TaskDialogResult)Enum.Parse(typeof(TaskDialogResult), value, true)); i++; break;
                    case "--ribbon": showRibbon = true; break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }

            var host = new Host(args[0]);
            Result started = host.Start();
            Console.WriteLine("OnStartup: " + started);
            if (showRibbon) host.PrintRibbon();
            if (model != null)
            {
                Document doc = host.Open(model);
                new UIApplication(host.Application).ActiveUIDocument.Selection.SetElementIds(selection);
                Console.WriteLine("Opened " + doc.Title + (string.IsNullOrEmpty(doc.PathName) ? " (never saved)" : " from " + doc.PathName));
            }
            foreach (string tab in tabs)
            {
                host.Activate(tab);
                Console.WriteLine("Activated tab " + tab);
                if (showRibbon) host.PrintRibbon();
            }
            if (command != null)
            {
                string message;
                Result result = host.Run(command, out message);
                Console.WriteLine("Command " + command + ": " + result + (string.IsNullOrEmpty(message) ? string.Empty : " (" + message + ")"));
                if (showRibbon) host.PrintRibbon();
                return result == Result.Succeeded ? 0 : 1;
            }
            return started == Result.Succeeded ? 0 : 1;
        }
    }

    /// <summary>
    /// One Revit session with the add-in of one manifest loaded.
    /// </summary>
    public class Host
    {
        private readonly string _manifest;
        private Assembly _assembly;
        private IExternalApplication _application;

        public Host(string manifest)
        {
            _manifest = Path.GetFullPath(manifest);
            var controlledApplication = new ControlledApplication();
            Application = new Application(controlledApplication);
            UIControlledApplication = new UIControlledApplication(controlledApplication);
        }

        public Application Application { get; private set; }
        public UIControlledApplication UIControlledApplication { get; private set; }

        /// <summary>Loads the assembly the manifest names and calls its application's OnStartup.</summary>
        public Result Start()
        {
            // Only the first AddIn entry of type Application is loaded and command entries are
            // skipped, unlike Revit, which loads every AddIn entry of the manifest; a manifest
            // with no such entry makes First throw.
            XElement addIn = XDocument.Load(_manifest).Root.Elements("AddIn").First(a => (string)a.Attribute("Type") == "Application");
            string assemblyPath = (string)addIn.Element("Assembly");
            if (!Path.IsPathRooted(assemblyPath))
                assemblyPath = Path.Combine(Path.GetDirectoryName(_manifest), assemblyPath);
            _assembly = Assembly.LoadFrom(assemblyPath);
            _application = (IExternalApplication)Activator.CreateInstance(_assembly.GetType((string)addIn.Element("FullClassName"), true), true);
            // This host never calls OnShutdown, unlike Revit, which calls it on each external
            // application when it closes.
            Result result = _application.OnStartup(UIControlledApplication);
            Autodesk.Windows.ComponentManager.InitializeItems();
            return result;
        }

        public Document Open(string modelFile)
        {
            Document doc = Application.OpenDocumentFile(modelFile);
            Application.ActiveDocument = doc;
            return doc;
        }

        public void Activate(string tabName)
        {
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.First(t => t.Id == tabName).IsActive = true;
        }

        /// <summary>Runs the command class as a ribbon button does, non-public classes too.</summary>
        public Result Run(string fullClassName, out string message)
        {
            Type type = _assembly.GetType(fullClassName, true);
            var command = (IExternalCommand)Activator.CreateInstance(type, true);
            message = string.Empty;
            return command.Execute(new ExternalCommandData(new UIApplication(Application)), ref message, new ElementSet());
        }

        public void PrintRibbon()
        {
            foreach (string tab in UIControlledApplication.TabNames)
            {
                Console.WriteLine("Tab " + tab);
                foreach (RibbonPanel panel in UIControlledApplication.GetRibbonPanels(tab))
                {
                    Console.WriteLine("  Panel " + panel.Name);
                    foreach (RibbonItem item in panel.GetItems())
                    {
                        Console.WriteLine("    " + Describe(item));
                        var pulldown = item as PulldownButton;
                        if (pulldown != null)
                            foreach (PushButton button in pulldown.GetItems())
                                Console.WriteLine("      " + Describe(button));
                    }
                }
            }
        }

        private static string Describe(RibbonItem item)
        {
            var button = item as PushButton;
            return string.Format("{0} \"{1}\"{2}{3}{4}", item.Name, (item.ItemText ?? string.Empty).Replace("\n", "\\n"),
                item.Enabled ? string.Empty : " disabled", item.Visible ? string.Empty : " hidden",
                button == null ? string.Empty : " -> " + button.ClassName);
        }
    }
}
