using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Export;
using RalmeNo.Utilities;

namespace RalmeNo.Summary.ViewModel
{
    /// <summary>
    /// The names of the model's schedules to choose from; SelectedName stays null until the user
    /// picks one.
    /// </summary>
    public class ViewscheduleNamevm : ViewModelBase
    {
        private ViewScheduleNameList _selectedName;

        public ViewscheduleNamevm(ExternalCommandData commandData)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            // Only the names are kept. OrderBy uses the default culture-aware string comparison,
            // and two schedules with the same name give two entries.
            ViewscheduleNames = new ObservableCollection<ViewScheduleNameList>(
                new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule))
                    .Select(schedule => new ViewScheduleNameList { ViewscheduleName = schedule.Name })
                    .OrderBy(item => item.ViewscheduleName));
        }

        public ObservableCollection<ViewScheduleNameList> ViewscheduleNames { get; private set; }

        public ViewScheduleNameList SelectedName
        {
            get { return _selectedName; }
            set
            {
                _selectedName = value;
                // The name passed must match the property name exactly, or bindings to
                // SelectedName never update.
                OnPropertyChanged("SelectedName");
            }
        }
    }
}
