/*
 * Checks that licence counts follow the host's LICENSE row rather than what clients write into
 * groups. With the seeded data one used user already exceeds the licensed users. Switching to the
 * group licence type with groups claiming 100 users and intercoms changes neither count, and
 * switching back restores the common type.
 */
using serverModelLib.Model;
using ServerViewModelLib;
using Xunit;

namespace ControlPanel.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void TheLicenceStaysExceededWhateverTheGroupsClaim()
        {
            using (var host = new TestHost())
            using (var client = new TestClient(host))
            {
                var license = client.Ui.Run(() => License.Instance);
                var changed = 0;
                license.LicenseChanged += () => changed++;
                var groups = client.Ui.Run(() => EntityManagerProxy.Manager.GetRepository<LIFT_GROUP>().Items);
                // The licence loads asynchronously; at least one LicenseChanged shows the values
                // below are filled, not defaults.
                client.Ui.WaitFor(() => License.UsersUsed == 1 && groups.Count == 1 && changed > 0);
                client.Ui.Run(() =>
                {
                    Assert.False(license.IsGroupTypeLicense);
                    Assert.True(License.Users < License.UsersUsed);
                    Assert.Equal(0, license.TemporaryHoursToExpire);
                });

                // A client claims 100 of both for the group: the LICENSE row still grants none.
                var type = client.Ui.Run(() => new ConfigManagerViewModel());
                client.Ui.Run(() =>
                {
                    groups[0].license_users = 100;
                    groups[0].license_intercoms = 100;
                    // The switch to group type reaches the licence only after a round trip, hence
                    // the WaitFor that follows.
                    type.IsGroupType = true;
                });
                client.Ui.WaitFor(() => license.IsGroupTypeLicense);
                client.Ui.Run(() =>
                {
                    Assert.True(License.Users < License.UsersUsed);
                    Assert.Equal(0, License.Intercoms);

                    // Back to common: an update of the PARAM row, which the licence follows.
                    changed = 0;
                    // Both asserts run in the same dispatcher turn as this setter, so the licence
                    // must switch back and raise LicenseChanged synchronously.
                    type.IsCommonType = true;
                    Assert.False(license.IsGroupTypeLicense);
                    Assert.True(changed > 0);
                });
            }
        }
    }
}
