/*
 * Holds the rows of the device's LnBus log, fetched from /proc/lnbus into a temp file or read from
 * a local file, and writes them out as text. Both sources go through OpenFile, which replaces Rows
 * only when every line parses, and listeners get OnRepoChanged after each successful load or
 * Reset.
 */
using AppLib;
using CentralModelLib.Model;
using pclibCS.Protocol;
using pclibCS.Protocol.Transactions;
using System;
using System.Collections.Generic;
using System.IO;

namespace CentralModelLib.Repository
{
    public class LnBusLogsRepository : RepositoryBase
    {
        /// <summary>
        /// OpenFile clears and refills this same list instance rather than assigning a new one.
        /// </summary>
        public List<LnBusLogRow> Rows;
    
        public LnBusLogsRepository()
        {
            Rows = new List<LnBusLogRow>();
        }

        public override void LoadFromDevice(EventHandler<RepositoryResultEventArgs> doneAction)
        {
            // The callback captures this local, so each call keeps its own temp path; the file is
            // deleted only after a successful load.
            FileInfo tmpFileHelper = new FileInfo(Path.GetTempFileName()); tmpFileHelper.Attributes = FileAttributes.Temporary;
            SetDoneAction(doneAction);

            // The listener only hears of success, through OnRepoChanged; the done action hears of
            // either.
            Sequence seq = new Sequence(true, (coll) =>
           {
               bool ok = coll.Success && OpenFile(tmpFileHelper.FullName);
                   if (ok)
                   {
                       File.Delete(tmpFileHelper.FullName);
                       OnRepoChanged(new RepositoryResultEventArgs { Success = true });
                   }
               Done(new RepositoryResultEventArgs { Success = ok });
           });

            seq.TargetId = TargetId;
            seq.Tunnel = TargetTunnel;

            seq.Add(new RecvFile("/proc/lnbus", tmpFileHelper.FullName));

            seq.Start();
        }

        /// <summary>
        /// Splits each line on spaces and tabs. Example: "12  34\tAB" gives "12", "", "34", "AB";
        /// dropping the empty part leaves three values, which must equal LnBusLogRow.ValuesCount.
        /// One bad line or an empty file returns false.
        /// </summary>
        private bool OpenFile(string fileName)
        {
            string[] lines;

            try
            {
                lines = File.ReadAllLines(fileName);
                if (lines == null || lines.Length < 1)
                    return false;

                List<LnBusLogRow> newRows = new List<LnBusLogRow>();
                foreach (string line in lines)
                {
                    string[] parts = line.Split(new char[] { ' ', '\t' });
                    List<string> vals = new List<string>();

                    // Walking backwards while inserting at index 0 keeps the values in their
                    // original order.
                    for (int i = parts.Length - 1; i >= 0; i--)
                    {
                        if (string.IsNullOrWhiteSpace(parts[i]))
                            continue;
                        vals.Insert(0, parts[i]);
                    }

                    if (vals.Count != LnBusLogRow.ValuesCount)
                        return false;

                    newRows.Add(new LnBusLogRow(vals.ToArray(), line));
                }

                // Rows is replaced only after the whole file parsed, so a failed load leaves the
                // earlier rows untouched.
                Rows.Clear();
                foreach (LnBusLogRow row in newRows)
                    Rows.Add(row);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes each row's ValuesStr on its own line; with no rows it returns false without
        /// creating the file, and any write error also yields false.
        /// </summary>
        public override bool SaveToFile(string fileName)
        {
            if (Rows.Count > 0)
            {
                StreamWriter sw = null;
                bool ret = true;

                try
                {
                    sw = new StreamWriter(fileName);

                    foreach (LnBusLogRow row in Rows)
                    {
                        sw.WriteLine(row.ValuesStr);
                    }
                }
                catch
                {
                    ret = false;
                }
                finally
                {
                    if (sw != null)
                    {
                        sw.Close();
                        sw.Dispose();
                    }
                }

                return ret;
            }
            else
            {
                return false;
            }
        }

        public override bool LoadFromFile(string fileName)
        {
            bool ret = this.OpenFile(fileName);
            if (ret)
                this.OnRepoChanged(new RepositoryResultEventArgs { Success = true });

            return ret;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Raises OnRepoChanged so listeners see the emptied list.
        /// </summary>
        public override void Reset()
        {
            this.Rows.Clear();
            OnRepoChanged(new RepositoryResultEventArgs { Success = true });
        }
    }
}
