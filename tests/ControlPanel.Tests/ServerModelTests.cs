/*
 * Checks the ServerModel repositories against a fresh host copy: loading rows with relations,
 * sending inserts, edits, link rows and deletes to other clients, refusing a duplicate value, save
 * and undo, and reloading after reset. Repository work always runs on the client's dispatcher
 * thread through Ui.Run, because the model's host updates arrive on that thread. Results that
 * depend on the host are polled with WaitFor, which checks every 20 ms and fails after 10 seconds.
 */
using System.Linq;
using serverModelLib.Model;
using Xunit;

namespace ControlPanel.Tests
{
    public class ServerModelTests
    {
        [Fact]
        public void ItemsFillFromTheHostWithRelationsResolved()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var users = client.Ui.Run(() => client.Model.GetRepository<USER>().Items);
                // Items fills asynchronously, and relation collections may fill after the rows, so
                // both are waited for.
                client.Ui.WaitFor(() => users.Count == 1 && users[0].lift_groups.Count == 1);
                client.Ui.Run(() =>
                {
                    Assert.Equal("admin", users[0].username);
                    Assert.Equal("DB_ADMIN", users[0].role.name);
                    Assert.Equal("Default", users[0].lift_groups.Single().name);
                    // The back reference must be the same USER instance, not a second copy of the
                    // row.
                    Assert.Same(users[0], users[0].lift_groups.Single().users.Single());
                });
            }
        }

        [Fact]
        public void CreatedEditedAndDeletedRowsReachTheHostAndOtherClients()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            using (var other = new TestClient(host))
            {
                var repo = client.Model.GetRepository<LIFT>();
                var lifts = client.Ui.Run(() => repo.Items);
                var otherLifts = other.Ui.Run(() => other.Model.GetRepository<LIFT>().Items);
                var groups = client.Ui.Run(() => client.Model.GetRepository<LIFT_GROUP>().Items);
                client.Ui.WaitFor(() => groups.Count == 1);

                // The group is linked after Save, once the lift has its id; a plain assignment is
                // enough to send the change.
                var lift = client.Ui.Run(() =>
                {
                    var l = repo.New();
                    l.name = "Lift A";
                    Assert.True(repo.Save(l));
                    l.lift_group = groups[0];
                    return l;
                });
                Assert.NotEqual(0u, lift.Id);
                // The other client must see the new row with its name and its group link resolved,
                // not only the id.
                other.Ui.WaitFor(() => otherLifts.Any(l => l.Id == lift.Id && l.name == "Lift A" && l.lift_group != null));

                // No Save call follows: an edit to a saved row reaches the host and the other
                // client by itself.
                client.Ui.Run(() => lift.name = "Lift B");
                other.Ui.WaitFor(() => otherLifts.Single().name == "Lift B");

                // A many-to-many add creates the link row; the other side and the other client follow.
                var user = client.Ui.Run(() => client.Model.GetRepository<USER>().Items);
                client.Ui.WaitFor(() => user.Count == 1);
                client.Ui.Run(() => lift.users.Add(user[0]));
                // The opposite side of the many-to-many updates on the same client in the same
                // turn, before any host reply.
                client.Ui.Run(() => Assert.Contains(lift, user[0].lifts));
                var otherUsers = other.Ui.Run(() => other.Model.GetRepository<USER>().Items);
                other.Ui.WaitFor(() => otherUsers.Count == 1 && otherUsers[0].lifts.Count == 1);

                client.Ui.Run(() => lift.users.Remove(user[0]));
                other.Ui.WaitFor(() => otherUsers[0].lifts.Count == 0);
                client.Ui.Run(() => Assert.Empty(user[0].lifts));

                client.Ui.Run(() => repo.Delete(lift));
                // Delete removes the row from the local Items at once; the assert runs right after
                // the dispatcher turn returns.
                Assert.Empty(lifts);
                other.Ui.WaitFor(() => otherLifts.Count == 0);
            }
        }

        [Fact]
        public void LinkRowsReachTheRowsAClientCreatedItself()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            using (var other = new TestClient(host))
            {
                // Both rows come from this client, so the link row the other client adds must be
                // matched to this client's own instances.
                var (user, lift) = client.Ui.Run(() =>
                {
                    var u = client.Model.GetRepository<USER>().New();
                    var l = client.Model.GetRepository<LIFT>().New();
                    client.Model.GetRepository<USER>().Save(u);
                    client.Model.GetRepository<LIFT>().Save(l);
                    return (u, l);
                });
                var otherUsers = other.Ui.Run(() => other.Model.GetRepository<USER>().Items);
                var otherLifts = other.Ui.Run(() => other.Model.GetRepository<LIFT>().Items);
                // Two users: the seeded admin plus the one just created.
                other.Ui.WaitFor(() => otherUsers.Count == 2 && otherLifts.Count == 1);
                other.Ui.Run(() => otherLifts[0].users.Add(otherUsers.Single(u => u.Id == user.Id)));
                client.Ui.WaitFor(() => user.lifts.Contains(lift) && lift.users.Contains(user));
            }
        }

        [Fact]
        public void ADeletedRowsIdIsNotGivenToANewRow()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var repo = client.Model.GetRepository<LIFT>();
                // Delete and create run in separate turns; for example, if the deleted lift had id
                // 2, the new lift must not get 2.
                var deleted = client.Ui.Run(() => { var l = repo.New(); repo.Save(l); repo.Delete(l); return l.Id; });
                var created = client.Ui.Run(() => { var l = repo.New(); repo.Save(l); return l.Id; });
                Assert.NotEqual(deleted, created);
            }
        }

        [Fact]
        public void ARefusedValueComesBackAsTheEntitysError()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var repo = client.Model.GetRepository<USER>();
                // The seeded admin must be loaded first so the new user's name collides with it.
                client.Ui.WaitFor(() => repo.Items.Count == 1);
                var user = client.Ui.Run(() =>
                {
                    var u = repo.New();
                    repo.Save(u);
                    u.username = "admin";
                    return u;
                });
                // The entity's indexer gives the host's error text for that property; while it is
                // set, DbAreAllChangesOk and DbCanSave are false.
                client.Ui.WaitFor(() => user["username"] != null && !client.Main.DbAreAllChangesOk());
                Assert.False(client.Main.DbCanSave());

                client.Ui.Run(() => user.username = "operator");
                // A unique name clears the error without a separate save.
                client.Ui.WaitFor(() => user["username"] == null && client.Main.DbAreAllChangesOk());
            }
        }

        [Fact]
        public void SaveCommitsAndUndoAllBringsTheSavedRowsBack()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var groups = client.Ui.Run(() => client.Model.GetRepository<LIFT_GROUP>().Items);
                client.Ui.WaitFor(() => groups.Count == 1);
                Assert.False(client.Main.DbIsDirty());

                client.Ui.Run(() => groups[0].name = "Saved");
                client.Ui.WaitFor(() => client.Main.DbIsDirty() && client.Main.DbCanSave());
                var saved = false;
                client.Ui.Run(() => client.Main.DbSave(ok => saved = ok));
                // The callback receives true only on success, after which the model is clean
                // again.
                client.Ui.WaitFor(() => saved && !client.Main.DbIsDirty());

                var repo = client.Model.GetRepository<LIFT_GROUP>();
                client.Ui.Run(() =>
                {
                    groups[0].name = "Changed";
                    var g = repo.New();
                    g.name = "New";
                    repo.Save(g);
                });
                client.Ui.WaitFor(() => client.Main.DbCanUndoAll());
                var undone = false;
                client.Ui.Run(() => client.Main.DbUndoAll(() => undone = true));
                // Undo drops the unsaved new group and restores the last saved name, Saved, not
                // the seed's name.
                client.Ui.WaitFor(() => undone && groups.Count == 1 && groups[0].name == "Saved" && !client.Main.DbIsDirty());
            }
        }

        [Fact]
        public void ResetAndInitReloadTheTables()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var users = client.Ui.Run(() => client.Model.GetRepository<USER>().Items);
                client.Ui.WaitFor(() => users.Count == 1);

                // As on logout: disconnect, then Reset; a view still reading Items meanwhile; then
                // as on login: connect, open the database, Init.
                client.Main.Disconnect();
                // Disconnect is called off the dispatcher thread, so the end of the session is
                // waited for.
                client.Ui.WaitFor(() => !client.Main.IsConnected);
                client.Ui.Run(() => client.Model.Reset());
                // This Items collection is taken after Reset, and it must be the one that refills
                // once Init runs.
                var afterReset = client.Ui.Run(() => client.Model.GetRepository<USER>().Items);
                client.Connect(host.Host.Port, "admin", "admin");
                // The database is opened before Init, in the same order as in the TestClient
                // constructor.
                client.Protocol.DbVersionMatched();
                client.Ui.Run(() => client.Model.Init());
                client.Ui.WaitFor(() => afterReset.Count == 1);
            }
        }
    }
}
