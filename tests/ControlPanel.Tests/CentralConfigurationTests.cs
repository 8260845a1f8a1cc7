/*
 * Drives ConfigurationRepository against a live session with central unit 1. Each test first
 * builds a repository that holds the schema defaults through Defaults, then finds options by code
 * through Option and edits them. It then checks what the repository writes to the unit, packs into
 * a zip, converts between schema versions, commits or reverts, and reports as errors. Device calls
 * go through UnitSession.Run, which starts the operation on the test dispatcher and blocks until
 * its done handler fires. Loads that end on the UI thread are awaited with unit.Ui.WaitFor on a
 * condition instead.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using AppLib.Cfg;
using CentralModelLib.Model;
using CentralModelLib.Repository;
using pclibCS;
using pclibCS.External;
using Xunit;

namespace ControlPanel.Tests
{
    /// <summary>
    /// The configuration jobs on central unit 1, whose schema (data/units/1/cfg/settings.xsd) has
    /// one setting of each kind. Loading and importing end in SetupRepo, which needs WPF's
    /// Application.Current, and the IO modules need WPF's Color: those parts are checked by reading.
    /// </summary>
    public class CentralConfigurationTests
    {
        /// <summary>
        /// Runs a failed load, then a save of three edited values, then a reload into an empty
        /// cache, in that order. The file assertions after the save depend on the three values set
        /// just before it.
        /// </summary>
        [Fact]
        public void TheConfigurationIsWrittenToTheUnitAndReadBackAsFarAsWpfAllows()
        {
            using (var unit = new UnitSession())
            {
                var repo = Defaults(unit, new CfgDb());
                // The first load from the unit is expected to fail with exactly this Info text,
                // while the save below succeeds on the same session.
                var result = unit.Run(repo.LoadFromDevice);
                Assert.Equal((false, "cannot download settings"), (result.Success, result.Info));

                Option(repo, "_volume").Value = 7L;
                // The '<' checks that a text value is written into XML and read back as the same
                // characters: the expected joined string holds it as 'a<b'.
                Option(repo, "_name").Value = "a<b";
                // The phone value is not written verbatim: the expected attribute value below
                // shows the exact form the save produces.
                Option(repo, "_phone").Value = "sip:10.0.0.9:5060";
                Assert.True(unit.Run(repo.SaveToDevice).Success);
                // A successful save clears Dirty, just as Commit does in the edit test.
                Assert.False(repo.Configuration.Dirty);
                var cfg = Path.Combine(unit.Folder, "cfg");
                // Only settings.xml is expected in the cfg folder after the save, so any leftover
                // settings.xmn fails the test here.
                Assert.False(File.Exists(Path.Combine(cfg, "settings.xmn")));
                var saved = XDocument.Load(Path.Combine(cfg, "settings.xml")).Root;
                Assert.Equal("4.2.0", saved.Attribute("version").Value);
                // Each child element of the root becomes its attribute values joined by commas,
                // and the elements are joined by '|' in document order. So the pin shows as the
                // first 30 characters of the hash of "1234" followed by ",md5", and the quiet
                // interval as its start and end times.
                Assert.Equal("7|1|a<b|sip:pp10*0*0*9#5060|" + Externals.ComputeHash("1234").Substring(0, 30) + ",md5|10.0.0.1|fe80:0:0:0:0:0:0:1|01.01.2026 08:00:00|08:00:00,17:00:00",
                    string.Join("|", saved.Elements().Select(e => string.Join(",", e.Attributes().Select(a => a.Value)))));

                // A load with an empty schema cache downloads the unit's schema and keeps it; then
                // SetupRepo needs WPF.
                var db = new CfgDb();
                var reload = new ConfigurationRepository(unit.Main, db, new DeviceInfoRepository(null, CentralUnitType.Main), new NotificationsRepository(), "L8") { IoModulesSupported = false };
                // The load is started on the dispatcher with a null callback, since it is expected
                // to stop in SetupRepo and never report back.
                unit.Ui.Run(() => reload.LoadFromDevice(null));
                // The downloaded schema is kept under version 4.2.0 and the Crc of the first
                // repository's configuration. Finding that stream shows the download and caching
                // happened before SetupRepo was reached.
                unit.Ui.WaitFor(() => db.GetSchemaStream("4.2.0", repo.Configuration.Crc) != null);
            }
        }

        /// <summary>
        /// Exports the defaults to a zip, checks its two entries, then imports the zip into a
        /// repository whose cache starts empty.
        /// </summary>
        [Fact]
        public void TheConfigurationIsExportedToAZipAndImportedAsFarAsWpfAllows()
        {
            using (var unit = new UnitSession())
            {
                var repo = Defaults(unit, new CfgDb());
                // Path.GetTempFileName creates the file that SaveToFile writes the archive to; the
                // test deletes it at the end.
                var zip = Path.GetTempFileName();
                Assert.True(repo.SaveToFile(zip));
                Assert.False(repo.Configuration.Dirty);
                using (var archive = ZipFile.OpenRead(zip))
                    Assert.Equal(new[] { "scheme.xsd", "/cfg/settings.xml" }, archive.Entries.Select(e => e.FullName));

                var db = new CfgDb();
                var import = new ConfigurationRepository(unit.Main, db, new DeviceInfoRepository(null, CentralUnitType.Main), new NotificationsRepository(), "L8");
                import.LoadFromFileAsync(zip);
                unit.Ui.WaitFor(() => import.Configuration.Crc == repo.Configuration.Crc);
                Assert.Equal("4.2.0", import.Configuration.Version);
                Assert.NotNull(db.GetSchemaStream("4.2.0", repo.Configuration.Crc));
                File.Delete(zip);
            }
        }

        /// <summary>
        /// Caches a newer schema under Crc 1, builds a new configuration from it, and converts that
        /// configuration to the unit's 4.2.0 schema.
        /// </summary>
        [Fact]
        public void ANewConfigurationOfTheNewestSchemaIsConvertedToTheUnitsSchema()
        {
            using (var unit = new UnitSession())
            {
                var db = new CfgDb();
                var repo = Defaults(unit, db);
                // The newer schema is made from the unit's file by text replacement. The version
                // becomes 4.3.0, every quoted "9" becomes "20", every quoted "8" becomes "12", and
                // _server6 becomes _gateway.
                var newer = File.ReadAllText(Path.Combine(unit.Folder, "cfg", "settings.xsd"))
                    .Replace("4.2.0", "4.3.0").Replace("\"9\"", "\"20\"").Replace("\"8\"", "\"12\"").Replace("_server6", "_gateway");
                db.SetSchema(new MemoryStream(Encoding.UTF8.GetBytes(newer)), 1);
                // NewCfg throws FileNotFoundException, but by then the configuration has already
                // taken version 4.3.0 and Crc 1, as the next line checks.
                Assert.Throws<FileNotFoundException>(repo.NewCfg);
                Assert.Equal(("4.3.0", 1u), (repo.Configuration.Version, repo.Configuration.Crc));

                // These values fit the raised schema but not the unit's: volume 15, an
                // 11-character name and a 23-character phone number.
                Option(repo, "_volume").Value = 15L;
                Option(repo, "_name").Value = "elevatorcar";
                Option(repo, "_phone").Value = "+4930123456789012345678";
                // The changes are compared as one exact sequence. It holds three truncations in
                // option order, for example the name cut from 11 to 8 characters and the phone
                // number from 23 to 20, then an addition and a removal that both name net.server6.
                Assert.Equal(new[]
                {
                    (ConfigurationConversionType.TRUNCATION, "Changed 'audio.volume' from '15' to '9'."),
                    (ConfigurationConversionType.TRUNCATION, "Changed 'lift.name' from 'elevatorcar' to 'elevator'."),
                    (ConfigurationConversionType.TRUNCATION, "Changed 'lift.phone' from '+4930123456789012345678' to '+4930123456789012345'."),
                    (ConfigurationConversionType.ADDED, "Added 'net.server6' with value 'fe80:0:0:0:0:0:0:1'."),
                    (ConfigurationConversionType.REMOVED, "Removed 'net.server6' (value 'fe80:0:0:0:0:0:0:1').")
                }, repo.TryConvertCfg().Changes.Select(c => (c.Type, c.Message)));

                // After ConvertCfg the configuration is on 4.2.0, keeps the truncated values, and
                // _server6 holds the value the addition reported.
                repo.ConvertCfg();
                Assert.Equal(("4.2.0", 9L, "elevator", "+4930123456789012345", "fe80:0:0:0:0:0:0:1"), (repo.Configuration.Version, Option(repo, "_volume").Value,
                    Option(repo, "_name").Value, Option(repo, "_phone").Value, Option(repo, "_server6").Value));
            }
        }

        /// <summary>
        /// Follows Dirty through Commit, an in-place edit, a plain edit, Revert and Reset.
        /// </summary>
        [Fact]
        public void EditsAreCommittedRevertedAndTheConfigurationReset()
        {
            using (var unit = new UnitSession())
            {
                var repo = Defaults(unit, new CfgDb());
                // The defaults that Defaults leaves in place are not committed, so a fresh
                // repository is already dirty.
                Assert.True(repo.Configuration.Dirty);
                repo.Commit();
                Assert.False(repo.Configuration.Dirty);

                // The interval is changed through its StartValue without assigning Value, and
                // Dirty still turns true. So the configuration notices changes made inside the
                // interval object.
                var quiet = (DateTimeInterval)Option(repo, "_quiet").Value;
                quiet.StartValue = quiet.StartValue.Value.AddHours(1);
                Assert.True(repo.Configuration.Dirty);
                Option(repo, "_volume").Value = 7L;
                // Revert undoes both edits back to the committed values: volume 5 and a quiet
                // start at hour 8.
                repo.Revert();
                Assert.False(repo.Configuration.Dirty);
                Assert.Equal((5L, 8), (Option(repo, "_volume").Value, ((DateTimeInterval)Option(repo, "_quiet").Value).StartValue.Value.Hour));

                repo.Reset();
                // Reset empties the configuration: the version becomes "", the Crc becomes 0, and
                // the repository is no longer dirty.
                Assert.Equal((false, "", 0u), (repo.Dirty, repo.Configuration.Version, repo.Configuration.Crc));
            }
        }

        [Fact]
        public void SettingsAreCheckedAndCaptionedFromTheSharedStrings()
        {
            using (var unit = new UnitSession())
            {
                var repo = Defaults(unit, new CfgDb());
                // An interval from 18:00 to 17:00 today, whose start lies after its end.
                var evening = new DateTimeInterval { StartValue = DateTime.Today.AddHours(18), EndValue = DateTime.Today.AddHours(17) };
                // Each row holds an option code, the value to assign and the expected Error text,
                // with null meaning the value is accepted. A null value is accepted for _pin,
                // _phone, _server and _server6, but for _quiet it gives "A value is required.".
                var checks = new (string, object, string)[]
                {
                    ("_volume", 0L, "The value must be at least 1."), ("_volume", 10L, "The value must be at most 9."), ("_volume", 9L, null),
                    ("_name", " ", "A value is required."), ("_name", "a", "The text must have at least 2 characters."),
                    ("_name", "abcdefghi", "The text must have at most 8 characters."), ("_name", "Lift", "Wrong format."),
                    ("_name", "lift", null), ("_pin", null, null), ("_pin", "12", "The text must have at least 4 characters."),
                    ("_pin", "123456789", "The text must have at most 8 characters."), ("_server", "10.0.0.300", "Wrong format."),
                    ("_server", "10.0.0.2", null), ("_server6", "::1", "Wrong format."),
                    ("_quiet", evening, "The start must not be after the end."), ("_quiet", new DateTimeInterval(), "A value is required."),
                    ("_mode", 7L, null), ("_volume", "x", "Wrong format."), ("_phone", null, null), ("_server", null, null),
                    ("_server6", null, null), ("_quiet", null, "A value is required.")
                };
                // The rows run in order on one repository, and the expected and actual sequences
                // are compared whole. A single wrong row fails the assertion without naming the
                // row.
                Assert.Equal(checks.Select(c => c.Item3), checks.Select(c =>
                {
                    var option = Option(repo, c.Item1);
                    option.Value = c.Item2;
                    return option.Error;
                }));

                var since = Option(repo, "_since");
                // SubGroup is empty for _since, which is why the expected text has two spaces
                // between the group and the column name.
                Assert.Equal("Other parameters  lift.since", since.Group + " " + since.SubGroup + " " + since.ColumnName);
                // The captions of _mode's enum values are expected as Off and On, in that order.
                Assert.Equal(new[] { "Off", "On" }, Option(repo, "_mode").EnumValues.Select(e => e.Caption));
            }
        }

        /// <summary>
        /// A configuration repository of the unit, with its device info read and its schema in the
        /// CfgDb, holding the schema's defaults (an empty configuration converted to it).
        /// </summary>
        private static ConfigurationRepository Defaults(UnitSession unit, CfgDb db)
        {
            // The device info is read first because its SchemeCrc is the key under which the
            // schema file is put into the cache.
            var device = new DeviceInfoRepository(null, CentralUnitType.Main, true);
            Assert.True(unit.Run(device.LoadFromDevice).Success);
            db.SetSchema(Path.Combine(unit.Folder, "cfg", "settings.xsd"), device.DeviceInfo.SchemeCrc);
            var repo = new ConfigurationRepository(unit.Main, db, device, new NotificationsRepository(), "L8") { IoModulesSupported = false };
            // ConvertCfg fills the empty configuration with the schema's defaults and leaves it
            // uncommitted, as the edit test's first Dirty check shows.
            repo.ConvertCfg();
            return repo;
        }

        private static ConfigurationItem Option(ConfigurationRepository repo, string code)
        {
            // Single throws if no option, or more than one, has the code, so a misspelt code fails
            // the calling test at once.
            return repo.Configuration.Options.Single(o => o.Code == code);
        }
    }
}
