using System.Linq;
using serverModelLib.Model;
using ServerViewModelLib;
using Xunit;

namespace ControlPanel.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// The main window's warning test: min(intercoms free, users free) below zero.
        /// </summary>
        private static int MinFreeLicenseCount()
        {
            return System.Math.Min(License.Intercoms - License.IntercomsUsed, License.Users - License.UsersUsed);
        }

        [Fact]
        public void TheLicenceIsExceededUntilTheGroupsGrantTheUsers()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var license = client.Ui.Run(() => License.Instance);
                var changed = 0;
                license.LicenseChanged += () => changed++;
                client.Ui.WaitFor(() => License.UsersUsed == 1 && changed > 0);
                client.Ui.Run(() =>
                {
                    Assert.False(license.IsGroupTypeLicense);
                    Assert.Equal(0, License.Users);
                    Assert.True(MinFreeLicenseCount() < 0);
                    Assert.Equal(0, license.TemporaryHoursToExpire);
                });

                var groups = client.Ui.Run(() => EntityManagerProxy.Manager.GetRepository<LIFT_GROUP>().Items);
                client.Ui.WaitFor(() => groups.Count == 1);
                client.Ui.Run(() =>
                {
                    new ConfigManagerViewModel().IsGroupType = true;
                    groups[0].license_users = 1;
                });
                client.Ui.WaitFor(() => license.IsGroupTypeLicense);
                client.Ui.Run(() =>
                {
                    Assert.Equal(1, License.Users);
                    Assert.Equal(0, MinFreeLicenseCount());
                    license.Dispose();
                    Assert.NotSame(license, License.Instance);
                });
            }
        }
    }
}
