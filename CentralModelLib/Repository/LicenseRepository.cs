/*
 * Reads and writes a license file on a device over the pclib protocol, and checks local license
 * files before upload. Loading receives /proc/license.lic into a temp file, and its done handler
 * parses only the allowed_imsi_numbers entry into License. Saving first runs CheckLicenceFile,
 * then writes a copy filtered by StripLines to a temp file and sends it to /lic/license.lic. Both
 * paths share tmpFileHelper with their done handlers and report back through SetDoneAction and
 * Done from RepositoryBase.
 */
using AppLib;
using System;
using System.Collections.Generic;
using System.Linq;
using CentralModelLib.Model;
using System.IO;
using pclibCS.Protocol.Transactions;
using pclibCS.Protocol;
using pclibCS.External;

namespace CentralModelLib.Repository
{
    public class LicenseRepository : RepositoryBase
    {
        /// <summary>
        /// Key prefixes matched with StartsWith against the start of each license line; values are
        /// read by splitting the line on '='.
        /// </summary>
        private const string PRODUCT = "product";
        private const string COMPANY = "company";
        private const string NAME = "name";
        private const string ID = "id";
        private const string MAIL = "mail";
        private const string ALLOWED_IMSI_NUMBERS = "allowed_imsi_numbers";
        private const string FEATURES = "features";
        private const string EXPIRES = "expires";
        private const string EXPIRES_HOURS = "expireshours";

        /// <summary>
        /// Temp file of the current load or save; the done handlers read this field, so it must
        /// still name that sequence's file when they run.
        /// </summary>
        private FileInfo tmpFileHelper;
        private DeviceInfoRepository _deviceInfoRepo;

        public LicenseRepository(DeviceInfoRepository repo)
        {
            License = new License();
            _deviceInfoRepo = repo;
        }

        public License License { get; private set; }

        public override void LoadFromDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
            SetDoneAction(doneAction);

            Sequence seq = new Sequence(true, LoadedFromDeviceDone);

            seq.TargetId = TargetId;
            seq.Tunnel = TargetTunnel;

            tmpFileHelper = new FileInfo(Path.GetTempFileName()); tmpFileHelper.Attributes = FileAttributes.Temporary;
            seq.Add(new RecvFile("/proc/license.lic", tmpFileHelper.FullName));

            seq.Start();
        }

        void LoadedFromDeviceDone(TransactionCollBase coll)
        {
            Sequence s = (Sequence)coll;

            if (coll.Success)
            {
                try
                {
                    // Any read or parse exception is swallowed, leaving License as it was and the
                    // temp file on disk; the reported result still comes from the transaction.
                    string[] lines = File.ReadAllLines(tmpFileHelper.FullName);
                    SetLicense(lines);
                    File.Delete(tmpFileHelper.FullName);
                }
                catch{}
            }

            // Success comes from the first transaction alone.
            RepositoryResultEventArgs args = new RepositoryResultEventArgs
            {
                Success = !((TransactionsColl)s).Transactions[0].Error,
                Info = s.Transactions[0].Error ? "License was not loaded." : "License was loaded."
            };

            OnRepoChanged(args);
            Done(args);
        }

        /// <summary>
        /// Returns NotValid for an empty name, a missing file, a failed signature check or no line
        /// starting with "id". serialNumber is set before the serial comparison, so the caller gets
        /// it on SerialNumberNotMatch too. Example: "id=AB12-XY" with device serial "AB12" passes,
        /// since the test is substring containment.
        /// </summary>
        public CheckLicenseResult CheckLicenceFile(string fileName, ref string serialNumber)
        {
            if (string.IsNullOrEmpty(fileName))
                return CheckLicenseResult.NotValid;
            
            if (!File.Exists(fileName))
                return CheckLicenseResult.NotValid;

            if (!Externals.IsValidSignedFile(fileName))
                return CheckLicenseResult.NotValid;

            string[] lines = File.ReadAllLines(fileName);
            string id  = lines.FirstOrDefault(x => x.StartsWith(ID));
            if (id == null)
                return CheckLicenseResult.NotValid;

            string[] idLines = id.Split(new char[] { '=' });
            serialNumber = idLines[1];

            if (!idLines[1].Contains(_deviceInfoRepo.DeviceInfo.SerialNumber))
                return CheckLicenseResult.SerialNumberNotMatch;
            
            return CheckLicenseResult.Valid;
        }

        /// <summary>
        /// Returns the license lines filtered by StripLines, or null if reading fails; unlike
        /// SaveToDevice it runs no signature or serial check.
        /// </summary>
        public string[] GetLicenceFile(string fileName)
        {
            try
            {
                string[] lines = File.ReadAllLines(fileName);
                return StripLines(lines).ToArray();
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Returns false without starting a sequence or calling doneAction when the file fails
        /// CheckLicenceFile or the stripped copy cannot be written; true means the send has started
        /// and doneAction will come from SaveToDeviceDone.
        /// </summary>
        public bool SaveToDevice(string fileName, EventHandler<RepositoryResultEventArgs> doneAction)
        {
            string serialNumber = null;
            if (CheckLicenceFile(fileName, ref serialNumber) != CheckLicenseResult.Valid)
                return false;
          
            try
            {
                string[] lines = File.ReadAllLines(fileName);
                tmpFileHelper = new FileInfo(Path.GetTempFileName()); tmpFileHelper.Attributes = FileAttributes.Temporary;
                File.WriteAllLines(tmpFileHelper.FullName, StripLines(lines).ToArray());
            }
            catch
            {
                return false;
            }

            SetDoneAction(doneAction);
            Sequence seq = new Sequence(true, SaveToDeviceDone);

            seq.TargetId = TargetId;
            seq.Tunnel = TargetTunnel;

            seq.Add(new SendFile("/lic/license.lic", tmpFileHelper.FullName));

            seq.Start();
            
            return true;
        }

        void SaveToDeviceDone(TransactionCollBase coll)
        {
            Sequence s = (Sequence)coll;
            
            // The temp copy is deleted only on success; after a failed send it stays on disk.
            if (coll.Success)
            {
                try
                {
                    File.Delete(tmpFileHelper.FullName);
                }
                catch { }
            }

            AppLib.RepositoryResultEventArgs args = new AppLib.RepositoryResultEventArgs
            {
                Success = !((TransactionsColl)s).Transactions[0].Error,
                Info = "License was not saved."
            };

            Done(args);
        }

        /// <summary>
        /// Keeps blank-free lines whose start matches a known key, in input order. The last four
        /// keys form an else-if chain, so "expireshours=5" matches EXPIRES first and is added
        /// through that branch.
        /// </summary>
        private List<string> StripLines(string[] lines)
        {
            List<string> newLines = new List<string>();

            foreach (string line in lines)
            {
                if (string.IsNullOrEmpty(line))
                    continue;
    
                if (line.StartsWith(PRODUCT))
                    newLines.Add(line);

                if (line.StartsWith(COMPANY))
                    newLines.Add(line);

                if (line.StartsWith(NAME))
                    newLines.Add(line);

                if (line.StartsWith(ID))
                    newLines.Add(line);

                if (line.StartsWith(MAIL))
                    newLines.Add(line);

                if (line.StartsWith(ALLOWED_IMSI_NUMBERS))
                    newLines.Add(line);
                else if (line.StartsWith(FEATURES))
                    newLines.Add(line);
                else if (line.StartsWith(EXPIRES))
                    newLines.Add(line);
                else if (line.StartsWith(EXPIRES_HOURS))
                    newLines.Add(line);
            }

            return newLines;
        }

        private void SetLicense(string[] lines)
        {
            foreach (string line in lines)
            {
                // Every matching line overwrites the previous value and raises OnRepoChanged,
                // before LoadedFromDeviceDone raises it again with the overall result.
                if (line.StartsWith(ALLOWED_IMSI_NUMBERS))
                {
                    string[] vals = line.Split(new char[] { '=' });
                    License.AllowedImsiNumbers = vals[1];
                    OnRepoChanged();
                }
            }
        }
    }
}
