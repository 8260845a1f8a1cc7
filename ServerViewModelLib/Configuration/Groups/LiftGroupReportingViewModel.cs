/*
 * Tracks the REPORT row of the group selected on the groups page. The static SelectedGroupChanged
 * event sets the group, and FindReport matches it against lift_group, setting up an unsaved row
 * when none is stored. OnDispose unhooks the static event.
 */
using serverModelLib.Model;
using ServerViewModelLib.Configuration.Reporting;

namespace ServerViewModelLib.Configuration.Groups.ViewModels
{
    /// <summary>
    /// The report of the group selected on the groups page: its REPORT row and call filters.
    /// </summary>
    public class LiftGroupReportingViewModel : ReportViewModelBase
    {
        private LIFT_GROUP _group;

        public LiftGroupReportingViewModel()
        {
            GroupsViewModel.SelectedGroupChanged += GroupChanged;
        }

        protected override REPORT FindReport(REPORT current)
        {
            return _group == null ? null : Row(current, r => r.lift_group == _group, r => r.lift_group = _group);
        }

        protected override void OnDispose()
        {
            GroupsViewModel.SelectedGroupChanged -= GroupChanged;
            base.OnDispose();
        }

        private void GroupChanged(LIFT_GROUP group)
        {
            _group = group;
            // Null is passed instead of the previous group's row, so an unsaved row of that group
            // is never carried over to the new group.
            Report = FindReport(null);
            OnPropertyChanged("Report");
        }
    }
}
