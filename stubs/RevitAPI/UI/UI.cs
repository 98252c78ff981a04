// Stand-in for RevitAPIUI (Autodesk.Revit.UI), not Revit's own assembly.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using RevitStandIn;

namespace Autodesk.Revit.UI
{
    public enum Result { Cancelled = 1, Succeeded = 0, Failed = -1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; private set; }
        public View View { get { return Application.ActiveUIDocument == null ? null : Application.ActiveUIDocument.Document.ActiveView; } }
    }

    public class UIApplication
    {
        public UIApplication(Application application) { Application = application; }
        public Application Application { get; private set; }
        public UIDocument ActiveUIDocument
        {
            get { return Application.ActiveDocument == null ? null : Application.ActiveDocument.UIDocument; }
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection(document);
        }
        public Document Document { get; private set; }
        public Selection.Selection Selection { get; private set; }
        public UIApplication Application { get { return new UIApplication(Document.Application); } }

        /// <summary>Places one instance of the symbol, where the user clicks in Revit.</summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            // No user is asked here: exactly one instance is created, with no location and without
            // reading Script.Picks, in a transaction of its own. In Revit the user places the
            // instances by clicking in a view.
            if (Document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document has an open transaction.");
            using (var t = new Transaction(Document, "Place " + familySymbol.Name))
            {
                t.Start();
                familySymbol.Activate();
                FamilyInstance instance = Document.Create<FamilyInstance>(familySymbol.Name, familySymbol.Category);
                instance._typeId = familySymbol.Id;
                t.Commit();
            }
        }
    }

    [Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8 }

    /// <summary>
    /// Prints its title and text; the answer comes from RevitStandIn.Script.TaskDialogAnswers.
    /// </summary>
    public class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            return Show(title, mainInstruction, TaskDialogCommonButtons.Ok, TaskDialogResult.Ok);
        }

        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons)
        {
            TaskDialogResult first = TaskDialogResult.Ok;
            foreach (TaskDialogCommonButtons b in new[] { TaskDialogCommonButtons.Ok, TaskDialogCommonButtons.Yes, TaskDialogCommonButtons.No,
                TaskDialogCommonButtons.Cancel, TaskDialogCommonButtons.Retry, TaskDialogCommonButtons.Close })
            {
                if ((buttons & b) != 0) { first = (TaskDialogResult)Enum.Parse(typeof(TaskDialogResult), b.ToString()); break; }
            }
            return Show(title, mainInstruction, buttons, first);
        }

        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons, TaskDialogResult defaultButton)
        {
            TaskDialogResult answer = Script.TaskDialogAnswers.Count > 0 ? Script.TaskDialogAnswers.Dequeue() : defaultButton;
            Script.Print("TaskDialog [" + title + "] " + mainInstruction + " -> " + answer);
            return answer;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing = 0, Element = 1, PointOnElement = 2, Edge = 3, Face = 4, LinkedElement = 5, Subelement = 6 }

    /// <summary>
    /// The preselected ids, and picks answered from RevitStandIn.Script.Picks.
    /// </summary>
    public class Selection
    {
        private readonly Document _document;
        private List<ElementId> _ids = new List<ElementId>();

        internal Selection(Document document) { _document = document; }

        public ICollection<ElementId> GetElementIds() { return new List<ElementId>(_ids); }

        public void SetElementIds(ICollection<ElementId> elementIds) { _ids = new List<ElementId>(elementIds); }

        /// <summary>
        /// objectType is ignored here: every pick gives a reference to the whole element. Revit
        /// limits the pick to the requested kind and returns a face, edge or point reference when
        /// one of those is asked for.
        /// </summary>
        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            int? pick = Script.Picks.Count > 0 ? Script.Picks.Dequeue() : null;
            if (pick == null)
            {
                Script.Print("PickObject [" + statusPrompt + "] -> Escape");
                throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
            }
            Script.Print("PickObject [" + statusPrompt + "] -> " + pick);
            return new Reference(_document.GetElement(new ElementId(pick.Value)));
        }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : Exception
    {
        public ApplicationException(string message) : base(message) { }
    }

    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException(string message) : base(message) { }
    }

    public class InvalidOperationException : ApplicationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }

    public class ArgumentException : ApplicationException
    {
        public ArgumentException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Automatic = 0, Manual = 1, ReadOnly = 2 }
    public enum RegenerationOption { Manual = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { Option = option; }
        public RegenerationOption Option { get; private set; }
    }

}
