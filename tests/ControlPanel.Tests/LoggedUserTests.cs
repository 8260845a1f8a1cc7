/*
 * Logs in as the seeded admin and checks it is an admin, then has the admin create and save a
 * dispatcher user. It then logs that user in on a second client and checks it gets exactly the
 * dispatcher role's rights. LoggedUser is used through static members, so each step waits on the
 * dispatcher thread for the static state to settle.
 */
using System.Linq;
using AppLib;
using serverModelLib.Model;
using ServerViewModelLib;
using Xunit;

namespace ControlPanel.Tests
{
    public class LoggedUserTests
    {
        [Fact]
        public void AnAdminIsAdminAndADispatcherHasExactlyItsRolesRights()
        {
            using (var host = new TestHost())
            {
                using (var admin = new TestClient(host))
                {
                    var ready = 0;
                    // UserIsReady is static and raised on the client's dispatcher thread, so the
                    // counter is only read there, through WaitFor.
                    LoggedUser.UserIsReady += () => ready++;
                    admin.Ui.Run(() => new LoggedUser().Init(admin.Main.LoginContext));
                    admin.Ui.WaitFor(() => ready == 1);
                    Assert.True(LoggedUser.User.IsAdmin);

                    // The admin creates a dispatcher in the default group and saves.
                    var roles = admin.Ui.Run(() => admin.Model.GetRepository<ROLE>().Items);
                    // Roles arrive from the host asynchronously; the four seeded roles must be
                    // loaded before Single can find DB_DISPATCHER.
                    admin.Ui.WaitFor(() => roles.Count == 4);
                    admin.Ui.Run(() =>
                    {
                        var repo = admin.Model.GetRepository<USER>();
                        var user = repo.New();
                        user.username = "dispatcher";
                        user.password = "secret";
                        Assert.True(repo.Save(user));
                        // The role is set on the already saved entity; DbSave then commits the
                        // pending changes and reports success through its callback.
                        user.role = roles.Single(r => r.name == "DB_DISPATCHER");
                    });
                    var saved = false;
                    admin.Ui.Run(() => admin.Main.DbSave(ok => saved = ok));
                    admin.Ui.WaitFor(() => saved);
                }

                using (var dispatcher = new TestClient(host, "dispatcher", "secret"))
                {
                    dispatcher.Ui.Run(() => new LoggedUser().Init(dispatcher.Main.LoginContext));
                    // LoggedUser.User is static and may still hold the admin from the first block,
                    // so the wait is for the dispatcher's own username rather than for any user.
                    dispatcher.Ui.WaitFor(() => LoggedUser.User?.Entity.username == "dispatcher");
                    var rights = LoggedUser.User.Rights;
                    Assert.False(LoggedUser.User.IsAdmin);
                    Assert.True(rights.LogsAlarmCalls && rights.LogsCheckingCalls && rights.LogsOutgoingCalls && rights.LogsErrorCalls
                        && rights.SurveillanceGlobalMap && rights.ExportCalls);
                    Assert.False(rights.LiftManagement || rights.UserManagement || rights.RoleManagement || rights.GroupManagement
                        || rights.CheckingCallsSettings || rights.EmailServer || rights.Maps || rights.Plans || rights.Storages
                        || rights.ExportLifts || rights.ExportUsers || rights.License);
                }
            }
        }
    }
}
