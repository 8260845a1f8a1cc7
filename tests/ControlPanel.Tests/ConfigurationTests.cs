/*
 * Tests server view models against a TestHost through TestClient sessions. A change made in one
 * client is checked by opening a second client on the same host and waiting for its repositories
 * to show the change. Changes made by the second client are in turn waited for in the first. View
 * models are created and driven on the client's dispatcher with Ui.Run, and asynchronous effects
 * are awaited with Ui.WaitFor. Both tests that register with Messenger.Default unregister before
 * they end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using pclibCS.Generated.GeneratedTables;
using serverModelLib;
using serverModelLib.Model;
using ServerViewModelLib;
using Xunit;

namespace ControlPanel.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void CallServerSettingsAreStoredAndALocalPortChangeIsRaisedAsLocalPort()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var vm = client.Ui.Run(() => new CallServerViewModel());
                // The view model fills Lines and Line asynchronously, and it starts with the local
                // port set to automatic.
                client.Ui.WaitFor(() => vm.Lines != null && vm.Line != null && vm.IsLocalPortAutomatic);
                var raised = new List<string>();
                vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
                client.Ui.Run(() =>
                {
                    // Turning off the automatic port gives a local port of 5060, as the assertion
                    // after this block checks.
                    vm.IsLocalPortAutomatic = false;
                    vm.Line.password = "secret";
                });
                Assert.Equal(5060, vm.LocalPort);
                using (var other = new TestClient(host))
                {
                    var lines = other.Ui.Run(() => other.Model.GetRepository<LINES_CFG>().Items);
                    var line = other.Ui.Run(() => other.Model.GetRepository<LINE_CFG>().Items);
                    // The second client sees one LINES_CFG row with port 5060 and one LINE_CFG row
                    // with the new password, which shows both edits were stored.
                    other.Ui.WaitFor(() => lines.Count == 1 && lines[0].local_port == 5060 && line.Count == 1 && line[0].password == "secret");
                    // raised is cleared only after the first client's edits are stored, so
                    // anything raised from here on comes from the other client's edit.
                    raised.Clear();
                    other.Ui.Run(() => lines[0].local_port = 0);
                }
                // A local port of 0 stored by another client reads as automatic again in this one,
                // and LocalPort is among the raised property names.
                client.Ui.WaitFor(() => vm.IsLocalPortAutomatic && raised.Contains("LocalPort"));
            }
        }

        [Fact]
        public void TheLicenseTypeIsStoredInItsParamRow()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var vm = client.Ui.Run(() => new ConfigManagerViewModel());
                // The group type chosen in one client must show up in a second client's view
                // model.
                client.Ui.Run(() => vm.IsGroupType = true);
                using (var other = new TestClient(host))
                {
                    var seen = other.Ui.Run(() => new ConfigManagerViewModel());
                    other.Ui.WaitFor(() => seen.IsGroupType);
                    other.Ui.Run(() => seen.IsCommonType = true);
                    // Choosing the common type stores "0" as the value of the license_type row in
                    // PARAM.
                    Assert.Equal("0", other.Model.GetRepository<PARAM>().Items.Single(p => p.name == "license_type").value);
                }
            }
        }

        [Fact]
        public void AMapProviderIsAddedWithTheDefaultKeyAndEdited()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var vm = client.Ui.Run(() => new MapsManagerViewModel());
                client.Ui.Run(() =>
                {
                    // AddCmd creates a provider and selects it, so the URL can be edited right
                    // away.
                    vm.AddCmd.Execute(null);
                    vm.SelectedMap.url_map = "https://tiles.example/{z}/{x}/{y}.png";
                });
                using (var other = new TestClient(host))
                {
                    var maps = other.Ui.Run(() => other.Model.GetRepository<MAP>().Items);
                    // The second client sees one map with the edited URL and its key set to
                    // Consts.DefaultMapApiKey.
                    other.Ui.WaitFor(() => maps.Count == 1 && maps[0].url_map == vm.SelectedMap.url_map && maps[0].key == Consts.DefaultMapApiKey);
                }
            }
        }

        [Fact]
        public void APlanIsAddedIntoThePlansStorageRenamedDownloadedAndDeleted()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                client.Ui.Run(() => Storages.InitStorages());
                // InitStorages loads the storages asynchronously; on a new host the plans storage
                // sits at /plans.
                client.Ui.WaitFor(() => Storages.PlansStorage?.FullPath == "/plans");
                var image = Path.GetTempFileName();
                // The file's bytes are compared unchanged with both stored copies below.
                File.WriteAllBytes(image, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
                var vm = client.Ui.Run(() => new PlansManagerViewModel());
                var requests = new List<PlanRequestEnum>();
                // Every PlanRequest sent through the default messenger is recorded, so the test
                // can check which requests the commands raise.
                Messenger.Default.Register<PlanRequest>(this, r => requests.Add(r.Request));

                // The page answers the Add request with the file its dialog chose.
                client.Ui.Run(() => vm.AddPlanCmd.Execute(null));
                // AddPlan is the call the page makes after the Add request, with the chosen file.
                // The plan is stored under the given name in the host's plans folder, and a local
                // copy is kept as LocalPath.
                client.Ui.Run(() => vm.AddPlan(image, "Floor 1.png"));
                client.Ui.WaitFor(() => vm.SelectedPlan?.LocalPath != null);
                var stored = Path.Combine(host.Host.FilesFolder, "plans", "Floor 1.png");
                Assert.Equal(File.ReadAllBytes(image), File.ReadAllBytes(stored));
                Assert.Equal(File.ReadAllBytes(image), File.ReadAllBytes(vm.SelectedPlan.LocalPath));

                var raised = new List<string>();
                vm.SelectedPlan.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
                client.Ui.Run(() =>
                {
                    vm.SelectedPlan.Name = "Ground floor";
                    // Renaming raises only Name on the plan and writes it to the entity;
                    // DownloadPlanCmd sends a Download request.
                    vm.DownloadPlanCmd.Execute(null);
                });
                Assert.Equal(("Ground floor", "Name"), (vm.SelectedPlan.Entity.name, raised.Single()));
                Assert.Equal(new[] { PlanRequestEnum.Add, PlanRequestEnum.Download }, requests);
                // Unregistering stops this test's handler from receiving PlanRequests sent by
                // later code.
                Messenger.Default.Unregister(this);

                client.Ui.Run(() => vm.DeleteCmd.Execute(null));
                // Delete removes the stored file on the host. The plan list is then empty and
                // nothing is selected.
                client.Ui.WaitFor(() => !File.Exists(stored));
                Assert.Empty(vm.Plans);
                Assert.Null(vm.SelectedPlan);
                File.Delete(image);
            }
        }

        [Fact]
        public void APlansStorageIsMadeOnANewServerFolderAndItsFilesAreListedAndDeleted()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var site = Path.Combine(host.Host.FilesFolder, "site");
                // A folder made directly in the host's files folder shows up in the browser once
                // the root has been expanded.
                Directory.CreateDirectory(site);
                var browser = client.Ui.Run(() => new StorageTreeViewBrowserViewModel());
                client.Ui.WaitFor(() => browser.Roots.Count == 1);
                var root = browser.Roots[0];
                client.Ui.Run(() => browser.FillExpandedStorage(root));
                client.Ui.WaitFor(() => root.Items.Any(i => i.Name == "site"));

                FinishActionRequest finished = null;
                Messenger.Default.Register<FinishActionRequest>(this, r => finished = r);
                client.Ui.Run(() =>
                {
                    browser.SelectedItems.Add(root.Items.Single(i => i.Name == "site"));
                    // CreateNewDir adds an unsaved entry, which is named and put in place of the
                    // selection before it is saved.
                    browser.CreateNewDir();
                    var dir = (StorageTreeViewItem)browser.NewDirs[0];
                    dir.Name = "plans";
                    browser.SelectedItems[0] = dir;
                    browser.SaveNewDirs();
                });
                // SaveNewDirs creates the folder on the host and ends by sending a
                // FinishActionRequest, whose SelectedItem is used below to make the storage.
                client.Ui.WaitFor(() => finished != null);
                Messenger.Default.Unregister(this);
                Assert.Empty(browser.NewDirs);
                Assert.True(browser.CheckIfTransRuning());
                // After the save no new entries remain, CheckIfTransRuning returns true, and the
                // new folder on the host is empty.
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(site, "plans")));

                // The new storage takes the old one's place and its maximum size.
                var manager = client.Ui.Run(() => new StorageManagerViewModel());
                client.Ui.WaitFor(() => manager.PlansStorage != null);
                // The new plans storage takes the place of the one at /plans. Only one
                // PLANS_STORAGE row remains, with a maximum size of 100000000.
                client.Ui.Run(() => manager.CreateNewStorage(GenFS_STORAGE_TYPE.PLANS_STORAGE, finished.SelectedItem));
                client.Ui.WaitFor(() => Storages.PlansStorage.FullPath == "/site/plans");
                Assert.Equal(100000000, manager.PlansStorage.maximum_size);
                Assert.Single(client.Model.GetRepository<FS_STORAGE>().Items, s => s.type == GenFS_STORAGE_TYPE.PLANS_STORAGE);

                File.WriteAllBytes(Path.Combine(site, "plans", "a.png"), new byte[1500]);
                // The viewer is created outside the dispatcher; GetFiles fills it from the
                // storage's path and id.
                var viewer = new StorageFilesViewerViewModel();
                client.Ui.Run(() => viewer.GetFiles(Storages.PlansStorage.FullPath, Storages.PlansStorage.Id));
                client.Ui.WaitFor(() => viewer.Files.Count == 1);
                Assert.Equal(("a.png", 1500L), (viewer.Files[0].Name, viewer.Files[0].Size));
                viewer.SelectedFile = viewer.Files[0];
                client.Ui.Run(() => viewer.DeleteCmd.Execute(null));
                // Deleting the selected file empties the list and removes the file from the host's
                // folder.
                client.Ui.WaitFor(() => viewer.Files.Count == 0);
                Assert.False(File.Exists(Path.Combine(site, "plans", "a.png")));
                // The static plans storage is cleared so that later code does not see this host's
                // storage.
                Storages.PlansStorage = null;
            }
        }

        [Fact]
        public void TheGlobalMapListsTheLiftsWithAGeocodeAndItsFilterNarrowsThem()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var groups = client.Ui.Run(() => client.Model.GetRepository<LIFT_GROUP>().Items);
                client.Ui.WaitFor(() => groups.Count == 1);
                client.Ui.Run(() =>
                {
                    var repo = client.Model.GetRepository<LIFT>();
                    // Three lifts: two with a geocode and one with an empty geocode. Only A gets
                    // the group, which is set after Save.
                    foreach (var (name, geocode) in new[] { ("A", "48.1486,17.1077"), ("B", "49.2,16.6"), ("C", "") })
                    {
                        var lift = repo.New();
                        lift.name = name;
                        lift.geocode = geocode;
                        repo.Save(lift);
                        lift.lift_group = name == "A" ? groups[0] : null;
                    }
                });
                var vm = client.Ui.Run(() => new GlobalMapViewModel());
                // Only the two lifts with a geocode are listed, each with its geocode as its
                // location.
                client.Ui.WaitFor(() => vm.Lifts.Count == 2);
                Assert.Equal(new[] { "48.1486,17.1077", "49.2,16.6" }, vm.Lifts.Select(i => i.Location));
                string centre = null;
                vm.LiftSelectionChanged += location => centre = location;
                // Setting SelectedLift raises LiftSelectionChanged with that lift's location and
                // marks the lift itself as selected.
                vm.SelectedLift = vm.Lifts[1];
                Assert.Equal("49.2,16.6", centre);
                Assert.True(vm.Lifts[1].Lift.IsSelected);

                // The dialog edits a copy; the page takes it only when it differs.
                var dialog = new FilterViewModel(new FilterFactory(vm.Filter));
                dialog.Filter.LiftGroup = groups[0];
                Assert.False(vm.Filter.Equals(dialog.Filter));
                client.Ui.Run(() =>
                {
                    // The page takes a copy of the dialog's filter, refreshes the lifts and
                    // updates IsFilterSet. Filtering by the group leaves only A.
                    vm.Filter = new FilterFactory(dialog.Filter);
                    vm.RefereshLifts();
                    vm.UpdateIsFilterSet();
                });
                Assert.True(vm.IsFilterSet);
                Assert.Equal("A", vm.Lifts.Single().Lift.Name);

                // ResetCmd clears the filter and lists both lifts again.
                client.Ui.Run(() => vm.ResetCmd.Execute(null));
                Assert.False(vm.IsFilterSet);
                Assert.Equal(2, vm.Lifts.Count);
            }
        }

        [Fact]
        public void ADeletedLiftLeavesTheGlobalMap()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var repo = client.Ui.Run(() => client.Model.GetRepository<LIFT>());
                var lift = client.Ui.Run(() =>
                {
                    var l = repo.New();
                    l.name = "Brno C";
                    l.geocode = "49.2,16.6";
                    repo.Save(l);
                    return l;
                });
                var vm = client.Ui.Run(() => new GlobalMapViewModel());
                client.Ui.WaitFor(() => vm.Lifts.Count == 1);
                // Deleting the lift in its repository removes it from the map's list without any
                // refresh call.
                client.Ui.Run(() => repo.Delete(lift));
                client.Ui.WaitFor(() => vm.Lifts.Count == 0);
            }
        }
    }
}
