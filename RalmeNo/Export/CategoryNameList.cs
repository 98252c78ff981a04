/*
 * A bindable entry pairs a category name and BuiltInCategory with selection and cost flags, and
 * every property raises PropertyChanged so a WPF view refreshes. When built from
 * ExternalCommandData, it exposes a command that opens a modal schedule picker. After the picker
 * closes, the command copies the chosen name into SelscheduleName and looks up the ViewSchedule
 * with that exact name into ScheduleList. InGeneratescheduleaddnametoList fills SelscheduleName
 * without any dialog, by matching Name inside existing schedule names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Summary.View;
using RalmeNo.Summary.ViewModel;
using RalmeNo.Utilities;
using MelnoRo;

namespace RalmeNo.Export
{
    public class CategoryNameList : INotifyPropertyChanged
    {
        

        string mName;
        public string Name
        {
            get { return mName; }
            set { mName = value; OnPropertyChanged("Name"); }
        }

        BuiltInCategory mBuildingCategories;
        public BuiltInCategory BuildingCategories
        {
            get { return mBuildingCategories; }
            set { mBuildingCategories = value; OnPropertyChanged("BuildingCategories"); }
        }

        bool mIsSelectedName;
        public bool IsSelectedName
        {
            get { return mIsSelectedName; }
            set { mIsSelectedName = value; OnPropertyChanged("IsSelectedName"); }
        }

        ViewSchedule mScheduleList;
        public ViewSchedule ScheduleList
        {
            get { return mScheduleList; }
            set { mScheduleList = value; OnPropertyChanged("ScheduleList"); }
        }

        string mSelscheduleName;
        public string SelscheduleName
        {
            get { return mSelscheduleName; }
            set { mSelscheduleName = value; OnPropertyChanged("SelscheduleName"); }
        }

        /// <summary>
        /// With this constructor the command field stays unset, so scheduleselbut returns null and
        /// no picker can be opened from this instance.
        /// </summary>
        public CategoryNameList()
        {

        }

        private readonly ICommand mscheduleselbutCommand;

        public CategoryNameList(ExternalCommandData commandData)
        {

            // The lambda keeps commandData, so the active document is read when the command runs,
            // not when the entry is built.
            mscheduleselbutCommand = new RelayCommand(p => this.scheduleselbutCommand(commandData));
        }
        public ICommand scheduleselbut
        {
            get { return this.mscheduleselbutCommand; }
        }
        /// <summary>
        /// Each command run creates a new window and overwrites this field.
        /// </summary>
        internal Window ViewscheduleNameBar;
        void scheduleselbutCommand(ExternalCommandData commandData)
        {
           
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;


            Process currentProcess = Process.GetCurrentProcess();

            ViewscheduleNameBar = new Window
            {
                Title = "View Schedule",
                Content = new ViewscheduleNameview(),
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.SingleBorderWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Width = 500,
                Height = 300
            };
            ViewscheduleNamevm ViewModel = new ViewscheduleNamevm(commandData);
            ViewscheduleNameBar.DataContext = ViewModel;
            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(ViewscheduleNameBar);
            // The picker is owned by the host process's main window, and this is set before
            // ShowDialog so the dialog stays in front of it.
            helper.Owner = currentProcess.MainWindowHandle;
            // ShowDialog blocks until the user closes the picker, and only then is the selection
            // read back.
            ViewscheduleNameBar.ShowDialog();
            ViewscheduleNamevm obj_ViewscheduleNamevm = ViewscheduleNameBar.DataContext as ViewscheduleNamevm;
            if (obj_ViewscheduleNamevm != null)
            {
                // If the picker closes with no selection or a blank name, SelscheduleName and
                // ScheduleList keep their earlier values.
                if (obj_ViewscheduleNamevm.SelectedName != null)
                {
                    if (!string.IsNullOrEmpty(obj_ViewscheduleNamevm.SelectedName.ViewscheduleName))
                    {
                        // The name is stored before the lookup, so it stays updated even if the
                        // lookup below throws.
                        SelscheduleName = obj_ViewscheduleNamevm.SelectedName.ViewscheduleName;
                        using (Transaction objTransaction = new Transaction(doc, "Update Schedule"))
                        {
                            try
                            {
                                objTransaction.Start();
                                var collector = new FilteredElementCollector(doc);
                                var SchedulesList = collector.OfClass(typeof(ViewSchedule)).ToElements();
                                foreach (var item in SchedulesList)
                                {
                                    ViewSchedule objViewSchedule = item as ViewSchedule;
                                    // Matching is exact. If several schedules share the name, the
                                    // last one in collector order wins. If none match,
                                    // ScheduleList is left unchanged.
                                    if (objViewSchedule != null && !string.IsNullOrEmpty(SelscheduleName) && objViewSchedule.Name == SelscheduleName)
                                    {
                                        ScheduleList = objViewSchedule;
                                    }
                                }


                            }
                            catch (Exception)
                            {
                                // The exception is swallowed after the rollback, so the caller
                                // sees no failure.
                                objTransaction.RollBack();
                            }
                        }



                    }
                }
            }
        }

        bool mIsEditable;
        public bool IsEditable
        {
            get { return mIsEditable; }
            set { mIsEditable = value; OnPropertyChanged("IsEditable"); }
        }

        bool mIsCalculatedcost;
        public bool IsCalculatedcost
        {
            get { return mIsCalculatedcost; }
            set { mIsCalculatedcost = value; OnPropertyChanged("IsCalculatedcost"); }
        }
        /// <summary>
        /// This sets SelscheduleName to the view name of a schedule containing Name as a
        /// case-sensitive substring. For example, Name "Wall" matches "Wall Schedule" and "Curtain
        /// Wall Qty", and the later one in the collector wins. With an empty Name, nothing changes.
        /// </summary>
        public void InGeneratescheduleaddnametoList(ExternalCommandData commandData)
        {

            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;

            var Schedulecollector = new FilteredElementCollector(doc);
            IList<Element> Schedules = Schedulecollector.OfClass(typeof(ViewSchedule)).ToElements();

            using (Transaction transaction = new Transaction(doc, "Viewschedule"))
            {
                transaction.Start();

                // The cast in foreach holds because the collector was filtered to ViewSchedule.
                foreach (ViewSchedule LevelObject in Schedules)
                {

                    if (!string.IsNullOrEmpty(LevelObject.ViewName) && !string.IsNullOrEmpty(Name) && LevelObject.ViewName.Contains(Name))
                    {
                        SelscheduleName = LevelObject.ViewName;

                    }
                }

                // The commit writes no model changes, since the loop only reads names.
                transaction.Commit();
            }

        }


        #region Property Changed

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // Copying the delegate first means a subscriber removed between the check and the call
            // cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
