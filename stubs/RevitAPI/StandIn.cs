// Stand-in for Revit's API assemblies (RevitAPI, RevitAPIUI, AdWindows), not Revit: this file holds
// what a host or a test uses to drive it (scripted answers and the log of what was shown).
using System;
using System.Collections.Generic;
using System.IO;

namespace RevitStandIn
{
    /// <summary>
    /// Scripted user input and the record of what the add-in showed. TaskDialog answers and picks
    /// are taken in order; an empty queue answers the dialog's default and cancels a pick.
    /// </summary>
    public static class Script
    {
        public static readonly Queue<Autodesk.Revit.UI.TaskDialogResult> TaskDialogAnswers = new Queue<Autodesk.Revit.UI.TaskDialogResult>();
        /// <summary>Element ids to answer PickObject with; a null entry is the Escape key.</summary>
        public static readonly Queue<int?> Picks = new Queue<int?>();
        public static readonly List<string> Shown = new List<string>();
        /// <summary>The model changes of every committed transaction, in order.</summary>
        public static readonly List<string> Changes = new List<string>();
        public static TextWriter Out = TextWriter.Null;

        public static void Reset()
        {
            TaskDialogAnswers.Clear();
            Picks.Clear();
            Shown.Clear();
            Changes.Clear();
        }

        internal static void Changed(string line)
        {
            Changes.Add(line);
            Out.WriteLine("changed " + line);
        }

        internal static void Print(string line)
        {
            Shown.Add(line);
            Out.WriteLine(line);
        }
    }
}
