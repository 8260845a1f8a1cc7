/*
 * Drives the users and roles view models against a fresh host copy: listing and searching users,
 * creating and deleting them, exporting and importing CSV, editing a user's password, role, groups
 * and SIP port, and creating, editing and deleting a role. Each view model is built and used on
 * the client's dispatcher thread. Changes that must reach the host are checked from a second
 * client. EntityManagerProxy.Manager is static and each TestClient sets it, so tests with two
 * clients set it back to the first client's model.
 */
using System.IO;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight.Messaging;
using serverModelLib.Model;
using ServerViewModelLib;
using Xunit;

namespace ControlPanel.Tests
{
    public class UsersAndRolesTests
    {
        [Fact]
        public void TheListShowsTheUsersAndTheSearchNarrowsIt()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var vm = client.Ui.Run(() => new UsersViewModel());
                // The groups are waited for too: the search for DEFAULT finds admin, whose only
                // group is named Default, so it matches group names regardless of case.
                client.Ui.WaitFor(() => vm.Users.Count == 1 && vm.Users[0].lift_groups.Count == 1);
                client.Ui.Run(() =>
                {
                    vm.Search("DEFAULT");
                    Assert.Equal("admin", vm.Users.Single().username);
                    vm.Search("nobody");
                    Assert.Empty(vm.Users);
                });
            }
        }

        [Fact]
        public void AUserIsCreatedInTheGroupsAndIsDeleted()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var vm = client.Ui.Run(() => new UsersViewModel());
                var groups = client.Ui.Run(() => client.Model.GetRepository<LIFT_GROUP>().Items);
                client.Ui.WaitFor(() => vm.Users.Count == 1 && groups.Count == 1);
                client.Ui.Run(() =>
                {
                    // The new user gets the name user1 and the role DB_DISPATCHER, is linked to
                    // the given groups, saved and selected.
                    vm.CreateNewUser(groups);
                    var user = vm.SelectedItem;
                    Assert.Contains(user, vm.Users);
                    Assert.True(user.Id != 0 && user.username == "user1" && user.role.name == "DB_DISPATCHER");
                    Assert.Same(groups[0], user.lift_groups.Single());

                    vm.SelectedItems.Add(user);
                    // Delete acts on SelectedItems and removes the user from both the view model's
                    // list and the repository.
                    vm.Delete(null);
                    Assert.DoesNotContain(user, vm.Users);
                    Assert.DoesNotContain(user, client.Model.GetRepository<USER>().Items);
                });
            }
        }

        [Fact]
        public void ExportWritesTheUserList()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var vm = client.Ui.Run(() => new UsersViewModel());
                client.Ui.WaitFor(() => vm.Users.Count == 1 && vm.Users[0].lift_groups.Count == 1);
                var file = Path.Combine(host.DataFolder, "users.csv");
                client.Ui.Run(() => vm.ExportTo(file));
                // A header line then one line per user; empty fields stay empty and the groups
                // column holds group names.
                Assert.Equal(new[] { "username;firstname;surname;email;tel_num;role;groups", "admin;;Administrator;;;DB_ADMIN;Default" },
                    File.ReadAllLines(file));
            }
        }

        [Fact]
        public void ImportCreatesTheUsersInTheChosenGroupsAndReportsEachRecord()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var vm = client.Ui.Run(() => new UsersViewModel());
                var groups = client.Ui.Run(() => client.Model.GetRepository<LIFT_GROUP>().Items);
                client.Ui.WaitFor(() => vm.Users.Count == 1 && groups.Count == 1);
                // Three records after the header: a valid one, a line with too few fields, and a
                // name already in use.
                var csv = "username;password;firstname;surname;email;tel_num;role\n"
                    + "jdoe;pw;John;Doe;j@example.org;123;DB_TECHNICIAN\nbroken;line\nadmin;pw;;;;;\n";
                ShowUsersImportReportRequest report = null;
                // The report is sent through the MvvmLight messenger; Import runs inside Run, so
                // the report is set when Run returns and the handler is removed straight after.
                Messenger.Default.Register<ShowUsersImportReportRequest>(this, r => report = r);
                client.Ui.Run(() => vm.Import(new MemoryStream(Encoding.UTF8.GetBytes(csv)), groups.ToList()));
                Messenger.Default.Unregister(this);

                Assert.Equal(3, report.NumberOfAllRecords);
                // One result per record, in file order; the wrong-format record keeps its raw
                // line.
                Assert.Equal(new[] { "ImportResult_Imported", "ImportResult_WrongFormat", "ImportResult_UserNameUsed" }, report.Data.Select(i => i.Result));
                Assert.Equal("broken;line", report.Data.ElementAt(1).Record);
                client.Ui.Run(() =>
                {
                    var jdoe = vm.Users.Single(u => u.username == "jdoe");
                    Assert.True(jdoe.password == "pw" && jdoe.surname == "Doe" && jdoe.role.name == "DB_TECHNICIAN");
                    Assert.Same(groups[0], jdoe.lift_groups.Single());
                    // Only jdoe was added: the seeded admin plus jdoe.
                    Assert.Equal(2, vm.Users.Count);
                });
            }
        }

        [Fact]
        public void ChangingAUsersPasswordRoleGroupsAndSipPortIsStored()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            using (var other = new TestClient(host))
            {
                // The other client's constructor set the static manager to its own model, so it is
                // set back.
                EntityManagerProxy.Manager = client.Model;
                var vm = client.Ui.Run(() => new UsersViewModel());
                var groups = client.Ui.Run(() => client.Model.GetRepository<LIFT_GROUP>().Items);
                client.Ui.WaitFor(() => vm.Users.Count == 1 && groups.Count == 1);
                var detail = client.Ui.Run(() =>
                {
                    var d = new UserDetailViewModel();
                    d.SetUserWithoutRights();
                    d.InitializeEventSystem();
                    var night = client.Model.GetRepository<LIFT_GROUP>().New();
                    night.name = "Night";
                    client.Model.GetRepository<LIFT_GROUP>().Save(night);
                    return d;
                });
                var sipPortRaised = 0;
                detail.PropertyChanged += (s, e) => sipPortRaised += e.PropertyName == "SipPort" ? 1 : 0;
                client.Ui.Run(() =>
                {
                    // Take(1) keeps only Default; the detail view model follows the list's
                    // selection, so its user is the new one.
                    vm.CreateNewUser(groups.Take(1));
                    Assert.Same(vm.SelectedItem, detail.User.Entity);
                    detail.User.Entity.password = "new";
                    detail.User.Entity.role = detail.Roles.Single(r => r.name == "DB_TECHNICIAN");

                    var dialog = new GroupsForUserViewModel();
                    dialog.Groups.Single(g => g.Group.name == "Default").IsChecked = true;
                    dialog.Groups.Single(g => g.Group.name == "Night").IsChecked = true;
                    dialog.Groups.Single(g => g.Group.name == "Default").IsChecked = false;
                    // After Default is unchecked, Night is the only checked group and cannot be
                    // unchecked, so it is disabled.
                    Assert.False(dialog.Groups.Single(g => g.Group.name == "Night").IsEnabled);
                    // UpdateUser writes the checked groups to the user, leaving Night as its only
                    // group.
                    dialog.UpdateUser(detail.User);

                    Assert.True(detail.IsSipPortAutomatic);
                    detail.IsSipPortAutomatic = false;
                });
                // Two SipPort notifications in all come from the steps in the previous turn, and
                // the port then reads 5060.
                Assert.Equal(2, sipPortRaised);
                Assert.Equal(5060, detail.User.SipPort);

                var otherUsers = other.Ui.Run(() => other.Model.GetRepository<USER>().Items);
                // The other client must see every change stored: password, role, port and the
                // single group Night.
                other.Ui.WaitFor(() => otherUsers.Any(u => u.username == "user1" && u.password == "new" && u.role?.name == "DB_TECHNICIAN"
                    && u.sip_port == 5060 && u.lift_groups.Count == 1 && u.lift_groups.Single().name == "Night"));
                client.Ui.Run(() => detail.Dispose());
            }
        }

        [Fact]
        public void ARoleIsCreatedItsRightsEditedAndItIsDeleted()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            using (var other = new TestClient(host))
            {
                EntityManagerProxy.Manager = client.Model;
                var vm = client.Ui.Run(() => new RolesViewModel());
                var detail = client.Ui.Run(() => new RoleDetailViewModel());
                // The four seeded roles must be loaded before a new role is added.
                client.Ui.WaitFor(() => vm.Roles.Count == 4);
                var role = client.Ui.Run(() =>
                {
                    vm.CreateRole();
                    // The detail view model shows the new role with 31 rights entries; checking
                    // one sets its column to 1.
                    Assert.Equal(31, detail.Rights.Count);
                    detail.Rights.Single(r => r.Name == "user_management").IsChecked = true;
                    return detail.Role;
                });
                Assert.Same(vm.SelectedItem, role);
                var otherRoles = other.Ui.Run(() => other.Model.GetRepository<ROLE>().Items);
                // The new role's default name is role1, and rights left unchecked stay 0.
                other.Ui.WaitFor(() => otherRoles.Any(r => r.name == "role1" && r.user_management == 1 && r.role_management == 0));

                client.Ui.Run(() =>
                {
                    vm.SelectedItems.Add(role);
                    vm.Delete(null);
                    detail.Dispose();
                });
                // After the delete, the other client is back to the four seeded roles.
                other.Ui.WaitFor(() => otherRoles.Count == 4);
            }
        }
    }
}
