/*
 * Drives the groups and reporting view models through clients of one test host. Changes made
 * through one client must reach the host and, where a second client watches, appear in that
 * client's repositories. View models are created and used only inside the client's Ui.Run, and
 * WaitFor polls until loading or propagation has happened. The reporting test keeps one host
 * across two clients in turn, so the second client reads back what the first one saved.
 */
using System;
using System.Linq;
using serverModelLib.Model;
using ServerViewModelLib;
using ServerViewModelLib.Configuration.Groups.ViewModels;
using ServerViewModelLib.Configuration.Reporting;
using Xunit;

namespace ControlPanel.Tests
{
    public class GroupsAndReportingTests
    {
        [Fact]
        public void GroupsAreListedSearchedCreatedAndDeletedOnTheHost()
        {
            using (var host = new TestHost())
            using (var other = new TestClient(host))
            using (var client = new TestClient(host))
            {
                // Items is taken once from the other client's repository, and the waits below poll
                // that same collection. The test relies on the host's updates changing it in
                // place.
                var otherGroups = other.Ui.Run(() => other.Model.GetRepository<LIFT_GROUP>().Items);
                var vm = client.Ui.Run(() => new GroupsViewModel());
                // A fresh host has a single group, and the list holds it once loading finishes.
                client.Ui.WaitFor(() => vm.Groups.Count() == 1);
                client.Ui.Run(() =>
                {
                    vm.CreateGroupCmd.Execute(null);
                    // The created item is selected at once, so setting the name names the new
                    // group.
                    vm.SelectedItem.name = "North";
                    Assert.True(vm.IsDetailVisible);
                    // Search matches part of the name regardless of case: "nOR" finds "North", and
                    // the empty string shows both groups again.
                    vm.Search("nOR");
                    Assert.Equal(new[] { "North" }, vm.Groups.Select(g => g.name));
                    vm.Search("");
                    Assert.Equal(2, vm.Groups.Count());
                });
                // The new group reaches the other client only through the host.
                other.Ui.WaitFor(() => otherGroups.Any(g => g.name == "North"));

                client.Ui.Run(() =>
                {
                    vm.DeleteCmd.Execute(null);
                    // After North is deleted, only Default remains, CanDelete is false and the
                    // detail is hidden.
                    Assert.Equal(new[] { "Default" }, vm.Groups.Select(g => g.name));
                    Assert.False(vm.CanDelete() || vm.IsDetailVisible);
                });
                other.Ui.WaitFor(() => otherGroups.Count == 1);
            }
        }

        [Fact]
        public void AssigningAndRemovingALiftChangesTheGroupsLiftsOnTheHost()
        {
            using (var host = new TestHost())
            using (var other = new TestClient(host))
            using (var client = new TestClient(host))
            {
                var otherLifts = other.Ui.Run(() => other.Model.GetRepository<LIFT>().Items);
                var groups = client.Ui.Run(() => new GroupsViewModel());
                // The detail is tied to the groups page only through the selection set below.
                var detail = client.Ui.Run(() => new LiftGroupViewModel());
                client.Ui.WaitFor(() => groups.Groups.Count() == 1);
                var liftB = client.Ui.Run(() =>
                {
                    var repo = client.Model.GetRepository<LIFT>();
                    foreach (var name in new[] { "Lift A", "Lift B" })
                    {
                        var lift = repo.New();
                        lift.name = name;
                        repo.Save(lift);
                    }
                    groups.SelectedItem = groups.Groups.Single();
                    // The search "b" leaves only Lift B available. Assigning it moves it from the
                    // available list to the assigned list.
                    detail.SearchAvailableLifts("b");
                    var b = detail.AvailableLifts.Single();
                    detail.AssignLiftCmd.Execute(b);
                    Assert.Empty(detail.AvailableLifts);
                    Assert.Equal(new[] { b }, detail.AssignedLifts);
                    return b;
                });
                // The null checks let the wait go on while Lift B or its group has not yet reached
                // the other client.
                other.Ui.WaitFor(() => otherLifts.FirstOrDefault(l => l.Id == liftB.Id)?.lift_group?.name == "Default");

                client.Ui.Run(() =>
                {
                    detail.RemoveLiftCmd.Execute(liftB);
                    // With the search cleared, both lifts show as available, since neither is
                    // assigned any more.
                    detail.SearchAvailableLifts("");
                    Assert.Empty(detail.AssignedLifts);
                    Assert.Equal(2, detail.AvailableLifts.Count());
                });
                // Removing the lift from the group leaves it with no group on the host.
                other.Ui.WaitFor(() => otherLifts.Single(l => l.Id == liftB.Id).lift_group == null);
            }
        }

        [Fact]
        public void TheEmailPageStoresSmtpScheduleDestinationsAndFiltersOnlyWhenEditedAndReadsThemBack()
        {
            // A fixed date lets the second client compare the scheduler's first run exactly.
            var firstRun = new DateTime(2030, 1, 2, 8, 30, 0);
            using (var host = new TestHost())
            {
                using (var client = new TestClient(host))
                {
                    var vm = client.Ui.Run(() => new ReportingViewModel(null));
                    var saves = 0;
                    // Each save request goes to DbSave and is counted only when it succeeds, so a
                    // count of 1 means the edits were stored.
                    vm.SaveDbRequest += () => client.Main.DbSave(ok => saves += ok ? 1 : 0);
                    client.Ui.WaitFor(() => vm.Users.Count() == 1);
                    // Loading alone leaves the database clean; only the edits below make something
                    // to save.
                    Assert.False(client.Main.DbIsDirty());

                    client.Ui.Run(() =>
                    {
                        vm.Smtp.smtp_server = "smtp.example.com";
                        vm.Smtp.port = 587;
                        vm.Smtp.username = "lifts";
                        vm.Scheduler.first_run = firstRun;
                        vm.Scheduler.weeks = 1;
                        vm.EmailDestination.alarm_call_destination = "alarms@example.com";
                        vm.Users.Single().IsChecked = true;
                        // Each filter gets a different set of flags, so reading them back tells
                        // the three filters apart.
                        vm.SetCheckingCallFilter(new ReportingFilterCheckingViewModel { Failed = true });
                        vm.SetAlarmCallFilter(new ReportingFilterAlarmViewModel { Unanswered = true, UnknownCaller = true });
                        vm.SetOutgoingCallFilter(new ReportingFilterOutgoingViewModel { Answered = true });
                        vm.SaveCmd.Execute(null);
                    });
                    client.Ui.WaitFor(() => saves == 1);
                }

                using (var client = new TestClient(host))
                {
                    var vm = client.Ui.Run(() => new ReportingViewModel(null));
                    // The values are read only after the users have loaded and the scheduler
                    // reports Accepted.
                    client.Ui.WaitFor(() => vm.Users.Count() == 1 && vm.Scheduler.Accepted);
                    ReportingFilterCheckingViewModel checking = null;
                    ReportingFilterAlarmViewModel alarm = null;
                    ReportingFilterOutgoingViewModel outgoing = null;
                    // Each filter command hands its filter view model out through an event, and
                    // these handlers keep it for the checks outside the Ui run.
                    vm.CheckingCallsFilterSettingsInvoked += f => checking = f;
                    vm.AlarmCallsFilterSettingsInvoked += f => alarm = f;
                    vm.OutgoingCallsFilterSettingsInvoked += f => outgoing = f;
                    client.Ui.Run(() =>
                    {
                        Assert.Equal(("smtp.example.com", 587, "lifts"), (vm.Smtp.smtp_server, vm.Smtp.port, vm.Smtp.username));
                        Assert.Equal((firstRun, 1), (vm.Scheduler.first_run, vm.Scheduler.weeks));
                        Assert.Equal("alarms@example.com", vm.EmailDestination.alarm_call_destination);
                        Assert.True(vm.Users.Single().IsChecked);
                        vm.CheckingCallsFilterCmd.Execute(null);
                        vm.AlarmCallsFilterCmd.Execute(null);
                        vm.OutgoingCallsFilterCmd.Execute(null);
                    });
                    // Only the flags set before saving are true; the others stay false.
                    Assert.True(checking.Failed && !checking.Successful);
                    Assert.True(alarm.Unanswered && alarm.UnknownCaller && !alarm.Answered);
                    Assert.True(outgoing.Answered && !outgoing.Unanswered);

                    // A group's report is its own row; the default report keeps its filters.
                    var groups = client.Ui.Run(() => new GroupsViewModel());
                    // The group report follows whichever group the groups page has selected.
                    var groupReport = client.Ui.Run(() => new LiftGroupReportingViewModel());
                    client.Ui.WaitFor(() => groups.Groups.Count() == 1);
                    client.Ui.Run(() =>
                    {
                        groups.SelectedItem = groups.Groups.Single();
                        groupReport.SetAlarmCallFilter(new ReportingFilterAlarmViewModel { Answered = true });
                        Assert.Equal(groups.SelectedItem, groupReport.Report.lift_group);
                        // Answered alone stores 1 in the group's row. The default report keeps 6,
                        // set from Unanswered with UnknownCaller, and two REPORT rows now exist.
                        Assert.Equal(1, groupReport.Report.alarm_calls_filter);
                        Assert.Equal(6, vm.Report.alarm_calls_filter);
                        Assert.Equal(2, client.Model.GetRepository<REPORT>().Items.Count);
                    });
                }
            }
        }
    }
}
