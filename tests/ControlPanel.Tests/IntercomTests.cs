/*
 * Tests the intercom pages: call logs, the lift list with its search, delete and CSV export and
 * import, CLIP telephone numbers, the lift detail with its plans, and navigation from a call to
 * its lift and user. Each test opens a Session, which starts a test host, logs the admin in
 * through one client, and creates lift L1 with number 111 and lift L2. All view model work runs
 * through Session.Run on the client's UI thread, and Add creates and saves an entity there. Some
 * tests exchange requests and responses over the default Messenger. They register before the
 * action and unregister right after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight.Messaging;
using serverModelLib;
using serverModelLib.Model;
using ServerViewModelLib;
using Xunit;

namespace ControlPanel.Tests
{
    public class IntercomTests
    {
        /// <summary>
        /// The admin logged in, with lift L1 (number 111) and lift L2.
        /// </summary>
        private sealed class Session : IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so the host exists before the
            /// constructor makes the client.
            /// </summary>
            public readonly TestHost Host = new TestHost();
            public readonly TestClient Client;
            public readonly LIFT L1, L2;
            /// <summary>
            /// A temporary file for the export tests, deleted on dispose.
            /// </summary>
            public readonly string File = Path.GetTempFileName();

            public Session()
            {
                Client = new TestClient(Host);
                // The wait needs both the logged user and the one default group before any lift is
                // added.
                Run(() => new LoggedUser().Init(Client.Main.LoginContext));
                Client.Ui.WaitFor(() => LoggedUser.User != null && Repo<LIFT_GROUP>().Items.Count == 1);
                // L1 gets this telephone number entity and L2 gets none. The search, export and
                // import checks depend on that.
                var telNum = Add<LIFT_TEL_NUM>(t => t.tel_num = "111");
                L1 = Add<LIFT>(l => { l.name = "L1"; l.tel_num = telNum; });
                L2 = Add<LIFT>(l => l.name = "L2");
            }

            public T Run<T>(Func<T> func) => Client.Ui.Run(func);
            public void Run(Action action) => Client.Ui.Run(action);
            public IEntityRepository<T> Repo<T>() where T : IEntityBase => Client.Model.GetRepository<T>();

            /// <summary>
            /// New and Save run in one UI call. The entity New created is returned, so tests can
            /// compare it by reference with what the repository holds.
            /// </summary>
            public T Add<T>(Action<T> set) where T : IEntityBase => Run(() =>
            {
                var entity = Repo<T>().New();
                set(entity);
                Repo<T>().Save(entity);
                return entity;
            });

            /// <summary>
            /// After a last round trip, so that the host is idle when it goes.
            /// </summary>
            public void Dispose()
            {
                // The client is disposed before the host, and the temporary file is deleted last.
                var saved = false;
                Run(() => Client.Main.DbSave(ok => saved = true));
                Client.Ui.WaitFor(() => saved);
                Client.Dispose();
                Host.Dispose();
                System.IO.File.Delete(File);
            }
        }

        [Fact]
        public void EachCallLogShowsTheCallsOfItsTableWithLiftAndUserNames()
        {
            using (var s = new Session())
            {
                // LoggedUser is static and set by the Session's login, so the admin entity can be
                // read outside Run.
                var admin = LoggedUser.User.Entity;
                s.Add<ALARM_CALL_LAST>(c => { c.lift = s.L1; c.user = admin; });
                // Each log reads only its own table. The ALARM_CALL row for L2 does not appear in
                // the alarm log, which shows only the ALARM_CALL_LAST row.
                s.Add<ALARM_CALL>(c => c.lift = s.L2);
                s.Add<CHECKING_CALL_LAST>(c => { c.lift = s.L1; c.result_string = "OK"; });
                s.Add<OUTGOING_CALL>(c => { c.called_lift = s.L1; c.user = admin; });
                s.Add<ERROR_CALL>(c => { c.lift = s.L1; c.solver = admin; });
                s.Run(() =>
                {
                    // Each row maps the lift to its name and the user or solver to the user's
                    // name.
                    var alarm = new AlarmCallViewModel().Calls.Single();
                    Assert.Equal(("L1", "admin"), (alarm.Lift, alarm.User));
                    var checking = new CheckingCallViewModel().Calls.Single();
                    Assert.Equal(("L1", "OK"), (checking.Lift, checking.Result));
                    var outgoing = new OutgoingCallViewModel().Calls.Single();
                    Assert.Equal(("L1", "admin"), (outgoing.CalledLift, outgoing.User));
                    var error = new ErrorCallsViewModel().Calls.Single();
                    Assert.Equal(("L1", "admin"), (error.Lift, error.Solver));
                });
            }
        }

        [Fact]
        public void LoadingTheArchiveAddsTheArchivedCalls()
        {
            using (var s = new Session())
            {
                s.Add<CHECKING_CALL_LAST>(c => c.lift = s.L1);
                s.Add<CHECKING_CALL>(c => c.lift = s.L2);
                s.Run(() =>
                {
                    var vm = new CheckingCallViewModel();
                    Assert.Equal("L1", vm.Calls.Single().Lift);
                    // Loading the archive appends the CHECKING_CALL rows after the current ones,
                    // and afterwards the command cannot run again.
                    vm.LoadArchivedCalls(false);
                    Assert.Equal(new[] { "L1", "L2" }, vm.Calls.Select(c => c.Lift));
                    Assert.False(vm.CanLoadArchivedCalls());
                });
            }
        }

        [Fact]
        public void CallExportWritesExactlyTheGivenRowsWithTheGridsColumns()
        {
            using (var s = new Session())
            {
                s.Add<ERROR_CALL>(c => { c.lift = s.L1; c.note = "a"; });
                s.Add<ERROR_CALL>(c => { c.lift = s.L2; c.note = "b"; });
                var vm = s.Run(() => new ErrorCallsViewModel());
                // Only the rows passed in are written, not the whole grid.
                s.Run(() => vm.Export(vm.Calls.Where(c => c.Note == "b"), s.File));
                var lines = File.ReadAllLines(s.File);
                Assert.Equal(2, lines.Length);
                Assert.Equal("TimeStamp;TelNum;Lift;ShaftNumber;AudioUnitPosition;Type;CallState;Solver;SolutionTime;Note", lines[0]);
                // For the L2 row, shaft, audio unit position, type and call state are written as
                // 0, and solver and solution time are left empty before the note.
                Assert.EndsWith(";L2;0;0;0;0;;;b", lines[1]);
            }
        }

        [Fact]
        public void TheListShowsTheLiftsTheSearchNarrowsItAndALiftIsCreatedAndDeleted()
        {
            using (var s = new Session())
            {
                s.Run(() =>
                {
                    var vm = new LiftsViewModel();
                    Assert.Equal(new[] { "L1", "L2" }, vm.FoundLifts.Select(l => l.Name));
                    // The search also matches telephone numbers: 111 finds only L1.
                    vm.SearchText = "111";
                    Assert.Equal("L1", vm.FoundLifts.Single().Name);
                    // The new lift is saved as the third repository item and becomes the selected
                    // item.
                    vm.CreateLift();
                    Assert.Equal(new[] { "L1", "L2", "New lift" }, vm.FoundLifts.Select(l => l.Name));
                    Assert.Same(s.Repo<LIFT>().Items[2], ((Lift)vm.SelectedItem).Entity);
                    // Delete with a null argument removes the selected new lift, leaving L1 and
                    // L2.
                    vm.Delete(null);
                    Assert.Equal(new[] { s.L1, s.L2 }, s.Repo<LIFT>().Items);
                    vm.Dispose();
                });
            }
        }

        [Fact]
        public void DeleteLeavesTheSelectedLiftsTheSearchHides()
        {
            using (var s = new Session())
            {
                s.Run(() =>
                {
                    var vm = new LiftsViewModel();
                    var lifts = vm.FoundLifts.ToList();
                    lifts[0].IsSelected = true;
                    vm.SelectedItem = lifts[0];
                    // Searching "L2" hides L1 while it is still marked selected. Delete then
                    // removes only L2, so the hidden L1 stays.
                    vm.SearchText = "L2";
                    lifts[1].IsSelected = true;
                    vm.SelectedItem = lifts[1];
                    vm.Delete(null);
                    Assert.Equal(new[] { s.L1 }, s.Repo<LIFT>().Items);
                    vm.Dispose();
                });
            }
        }

        [Fact]
        public void ExportWritesTheLiftListAndImportCreatesTheLiftsInTheChosenGroup()
        {
            using (var s = new Session())
            {
                var vm = s.Run(() => new LiftsViewModel());
                s.Run(() => vm.Export(s.File));
                // One header and one row per lift. L1 carries its number 111, and every column a
                // lift has no value for stays empty.
                Assert.Equal(new[] { "name;lift_id;tel_num;address;geocode;description", "L1;;111;;;", "L2;;;;;" }, File.ReadAllLines(s.File));

                ShowLiftsImportReportRequest report = null;
                Messenger.Default.Register<ShowLiftsImportReportRequest>(this, r => report = r);
                // Three records: L3 complete, L4 with only two columns, and L5 reusing number 111.
                var csv = "name;lift_id;tel_num;address;geocode;description\nL3;3;222;Street 1;;\nL4;4\nL5;5;111;;;\n";
                var group = s.Run(() => s.Repo<LIFT_GROUP>().Items.Single());
                // The import report arrives over the Messenger, which is why the handler is
                // registered before Import and removed right after.
                s.Run(() => vm.Import(new MemoryStream(Encoding.UTF8.GetBytes(csv)), new[] { group }));
                Messenger.Default.Unregister<ShowLiftsImportReportRequest>(this);

                var result = new ImportReportViewModel(report.Data, report.NumberOfAllRecords);
                Assert.Equal((2, 3), (result.NumberOfImportedRecords, result.NumberOfAllRecords));
                Assert.Equal((3, ImportReportViewModel.WrongFormat), (result.Items[1].Line, result.Items[1].Result));
                s.Run(() =>
                {
                    // The first two items are the session's L1 and L2, and the imported lifts
                    // follow in file order.
                    var lifts = s.Repo<LIFT>().Items.Skip(2).ToList();
                    Assert.Equal(new[] { "L3", "L5" }, lifts.Select(l => l.name));
                    Assert.All(lifts, l => Assert.Same(group, l.lift_group));
                    Assert.Equal(("222", "Street 1"), (lifts[0].tel_num.tel_num, lifts[0].address));
                    // L5 reuses L1's existing telephone number entity rather than a new one for
                    // 111.
                    Assert.Same(s.L1.tel_num, lifts[1].tel_num);
                });
                s.Run(() => vm.Dispose());
            }
        }

        [Fact]
        public void ClipCreateAndEditChangeTheLiftsTelNum()
        {
            using (var s = new Session())
            {
                var lift = new Lift(s.L2);
                s.Run(() =>
                {
                    // CREATE gives L2 the number 333. EDIT then changes that same entity, passed
                    // as LastLiftTelNumber, to 444, so the table ends with 111 and 444 only.
                    var create = new ClipEditViewModel(lift) { ReqType = ClipMessageType.CREATE, LiftTelNumString = "333" };
                    create.OkCmd.Execute(null);
                    var edit = new ClipEditViewModel(lift) { ReqType = ClipMessageType.EDIT, LastLiftTelNumber = lift.TelNum.LiftTelNumEntity, LiftTelNumString = "444" };
                    edit.OkCmd.Execute(null);
                    Assert.Equal("444", s.L2.tel_num.tel_num);
                    Assert.Equal(new[] { "111", "444" }, s.Repo<LIFT_TEL_NUM>().Items.Select(t => t.tel_num));
                });
            }
        }

        [Fact]
        public void TheDetailShowsOnlyThisLiftsCallsAndSolvesAnErrorCall()
        {
            using (var s = new Session())
            {
                s.Add<ALARM_CALL_LAST>(c => c.lift = s.L1);
                s.Add<ALARM_CALL_LAST>(c => c.lift = s.L2);
                s.Add<CHECKING_CALL_LAST>(c => c.lift = s.L2);
                var call = s.Add<ERROR_CALL>(c => c.lift = s.L1);
                // The detail lists only L1's calls: L2's alarm and checking calls are left out, so
                // no checking calls remain.
                var vm = s.Run(() => new LiftDetailViewModel { Lift = new Lift(s.L1) });
                s.Run(() =>
                {
                    Assert.Equal("L1", vm.AlarmCalls.Single().Lift);
                    Assert.Empty(vm.CheckingCalls);
                    Assert.Single(vm.ErrorCalls);
                });

                // The handler answers each solve request at once with a response carrying the same
                // data and the note "fixed".
                Messenger.Default.Register<SolveErrorRequest>(this, r => Messenger.Default.Send(new SolverErrorResponse { Data = r.Data, Note = "fixed" }));
                s.Run(() => vm.SolveErrorCmd.Execute(vm.ErrorCalls.Single()));
                Messenger.Default.Unregister<SolveErrorRequest>(this);
                s.Run(() => vm.Dispose());
                Assert.Equal((LoggedUser.User.Entity, "fixed"), (call.solver, call.note));
                // Solving records the logged user as solver, the note, and a solution time within
                // the last minute.
                Assert.InRange(call.solution_time, DateTime.Now.AddMinutes(-1), DateTime.Now);
            }
        }

        [Fact]
        public void WithNoLiftShownTheDetailHasNoCallsToExport()
        {
            using (var s = new Session())
            {
                s.Run(() =>
                {
                    // Tab index 3 is the alarm calls tab. Clearing the lift leaves no call tab
                    // selected.
                    var vm = new LiftDetailViewModel { Lift = new Lift(s.L1), SelectedTabIndex = 3 };
                    Assert.True(vm.IsAlarmCallsSelected);
                    vm.Lift = null;
                    Assert.False(vm.IsCheckingCallsSelected || vm.IsAlarmCallsSelected || vm.IsErrorCallsSelected);
                    vm.Dispose();
                });
            }
        }

        [Fact]
        public void TheDetailPutsTheLiftOnAPlanWhoseImageItShowsAndThePlansPageShowsItThere()
        {
            using (var s = new Session())
            {
                s.Run(() => Storages.InitStorages());
                // The plans storage path is set asynchronously, and its "/plans" matches the
                // folder made under the host's files folder.
                s.Client.Ui.WaitFor(() => Storages.PlansStorage?.FullPath == "/plans");
                Directory.CreateDirectory(Path.Combine(s.Host.Host.FilesFolder, "plans"));
                File.WriteAllBytes(Path.Combine(s.Host.Host.FilesFolder, "plans", "floor.png"), new byte[] { 1, 2, 3 });
                var plan = s.Add<PLAN>(p => { p.name = "Floor"; p.file_name = "floor.png"; });
                var plans = s.Run(() => new PlansManagerViewModel());
                s.Run(() => plans.SelectedPlan = plans.Plans.Single());
                var raised = new List<string>();
                // Property change names are recorded so the Lifts change can be checked after the
                // plan is set.
                plans.PropertyChanged += (o, e) => raised.Add(e.PropertyName);

                var vm = s.Run(() => new LiftDetailViewModel { Lift = new Lift(s.L1) });
                s.Run(() => vm.Plan = plan);
                // Setting the plan fetches the image into a local file, and the wait ends once its
                // path is known.
                s.Client.Ui.WaitFor(() => vm.LocalPlan.LocalPath != null);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(vm.LocalPlan.LocalPath));
                // The plans page raises Lifts and now lists L1 on the selected Floor plan.
                Assert.Contains("Lifts", raised);
                Assert.Same(s.L1, plans.Lifts.Single());
                s.Run(() => { vm.Dispose(); plans.Dispose(); });
            }
        }

        [Fact]
        public void AnAlarmCallShowsItsLiftAndItsUserOnTheirPages()
        {
            using (var s = new Session())
            {
                var admin = LoggedUser.User.Entity;
                s.Add<ALARM_CALL_LAST>(c => { c.lift = s.L2; c.user = admin; });
                var menu = new List<MenuType>();
                // As the main menu does once it shows the page.
                Action<IEntityBase, MenuType> navigate = (entity, type) => { menu.Add(type); MenuNavigator.NavigateConcreteEntity(entity); };
                // The handler records which menu each navigation asks for, then hands the entity
                // on to its page.
                MenuNavigator.NavigatingMenu += navigate;
                s.Run(() =>
                {
                    var calls = new AlarmCallViewModel();
                    var lifts = new LiftsViewModel();
                    var users = new UsersViewModel();
                    // ShowLift asks for the Call menu and ShowUser for the User menu. The lifts
                    // and users pages created beforehand then select L2 and the admin.
                    calls.ShowLift(calls.Calls.Single());
                    calls.ShowUser(calls.Calls.Single());
                    Assert.Equal(new[] { MenuType.Call, MenuType.User }, menu);
                    Assert.Same(s.L2, ((Lift)lifts.SelectedItem).Entity);
                    Assert.Same(admin, users.SelectedItem);
                    calls.Dispose();
                    lifts.Dispose();
                    users.Dispose();
                });
                // MenuNavigator is static, so the handler is removed before the session ends.
                MenuNavigator.NavigatingMenu -= navigate;
            }
        }
    }
}
