/*
 * Keeps the unit's voice messages, the files in its "/usr/voice/" folder, in a local temporary
 * directory and moves them between that directory, the unit and folders on disk. Device work is
 * queued as transactions on a Sequence that targets base.TargetId over base.TargetTunnel. Results
 * come back in the sequence callback, which reports through Done to the handler stored by
 * SetDoneAction and through OnRepoChanged. The dir field is the shared state: each device load,
 * file load or New replaces it with a fresh random temp folder and deletes the previous one, and
 * SaveToDevice and SaveToFile fail while it is null.
 */
using AppLib;
using CentralModelLib.Model;
using pclibCS.External;
using pclibCS.Protocol;
using Transactions = pclibCS.Protocol.Transactions;
using SharedStrings;
using System.IO;
using System.Linq;

namespace CentralModelLib.Repository
{
    public class UserMsgRepository : RepositoryBase
    {
        public const int MSG_INDEX_START = 0;
        public const int MSG_INDEX_END = 9;
        /// <summary>
        /// Info text used when the unit's voice folder listing has no data or no entries.
        /// </summary>
        public const string NO_MESSAGES = "no messages";

        #region public members


        public System.Collections.Generic.IList<UserMsg> Messages { get; private set; }
        #endregion

        #region privates
        private DirectoryInfo dir;
        #endregion

        /// <summary>
        /// Twenty fixed message file names: i from 0 to 9 gives "0.wav" to "9.wav", then i from 10
        /// to 19 gives "m0.wav" to "m9.wav" through i - MSG_INDEX_END - 1, e.g. i = 12 gives
        /// "m2.wav".
        /// </summary>
        public static readonly string[] FileNames;
        static UserMsgRepository()
        {
            FileNames = new string[20]; int i = 0;
            for (; i < FileNames.Length / 2; i++)
                FileNames[i] = string.Format("{0}.wav", i);
            for (; i < FileNames.Length; i++)
                FileNames[i] = string.Format("m{0}.wav", i - MSG_INDEX_END - 1);
        }
        #region Construction
        public UserMsgRepository()
        {
            Messages = new System.Collections.Generic.List<UserMsg>();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Lists the unit's voice folder, then removes every non-directory file with a nonzero
        /// size. done gets (false, null) if the listing fails, (false, NO_MESSAGES) if it has no
        /// entries, and otherwise the removal sequence's success with a null text.
        /// </summary>
        public void DeleteAllMsgsInDevice(System.Action<bool, string> done)
        {
            var seq = new Sequence(true, (x) => //FileList was successful
            {
                if (x.Success)
                {
                    // The listing is the only transaction in the sequence, so its Data holds the
                    // folder entries.
                    var files = ((x as TransactionsColl).Transactions[0] as Transactions.FileList).Data as ELnFileData[];
                    if (files != null && files.Length > 0)
                    {
                        var seq2 = new Sequence(true, (y) =>
                        {
                            if (done != null)
                            {
                                done(y.Success, null);
                            }
                        });
                        seq2.TargetId = base.TargetId; seq2.Tunnel = base.TargetTunnel;
                        foreach (var f in files)
                        {
                            if (!f.Directory && f.size > 0)
                            {
                                seq2.Add(new Transactions.FileRemove("/usr/voice//" + f.name));
                            }
                        }
                        seq2.Start();
                    }
                    else
                    {
                        if (done != null)
                        {
                            done(false, NO_MESSAGES);
                        }
                    }
                }
                else
                {
                    if (done != null)
                    {
                        done(false, null);
                    }
                }
            });
            seq.TargetId = base.TargetId; seq.Tunnel = base.TargetTunnel;
            seq.Add(new Transactions.FileList("/usr/voice/"));
            seq.Start();
        }

        /// <summary>
        /// Lists the unit's voice folder, then downloads it in listingDone.
        /// </summary>
        public override void LoadFromDevice(System.EventHandler<RepositoryResultEventArgs> doneAction)
        {
            // Stores the handler that Done calls once the download finishes or fails.
            SetDoneAction(doneAction);

            var seq = new Sequence(true, (x) => //FileList was successful
            {
                // Any failed transaction ends the load here with a download error, and listingDone
                // is not reached.
                if ((x as TransactionsColl).Transactions.Any(t => t.Error))
                {
                    var res = new RepositoryResultEventArgs()
                    {
                        Success = false,
                        Info = Resources.UserMsgDownloadErr
                    };

                    Done(res);
                    return;
                }
                listingDone(x);
            });
            seq.TargetId = base.TargetId; seq.Tunnel = base.TargetTunnel;
            seq.BusyString = Resources.ListingMessages;
            seq.Add(new Transactions.FileList("/usr/voice/"));
            seq.Start();
        }

        private void listingDone(TransactionCollBase coll)
        {
            var files = (coll as TransactionsColl).Transactions.First().Data as ELnFileData[];
            // Missing listing data is reported as success with NO_MESSAGES; Messages and dir keep
            // their previous contents in this case.
            if (files == null)
            {
                var res = new RepositoryResultEventArgs()
                {
                    Success = true,
                    Info = NO_MESSAGES
                };
                OnRepoChanged(res);
                Done(res);
                return;
            }

            //clean up (if any) old messages (perhaps loaded from file).
            if (dir != null)
            {
                // The previous download or file load is discarded before a fresh random folder is
                // made, so files from different loads never mix.
                dir.Delete(true);
            }


            dir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            dir.Create();

            var seq = new Sequence(true, (x) => // transfer successful?
            {
                if ((x as TransactionsColl).Transactions.Any(t => t.Error))
                {
                    var res = new RepositoryResultEventArgs()
                    {
                        Success = false,
                        Info = Resources.UserMsgDownloadErr
                    };
                    Done(res);
                    return;
                }

                var ret = new RepositoryResultEventArgs() { Success = true };

                // Messages is rebuilt from FileNames, not from the downloaded files, so slots the
                // unit did not return point at paths that do not exist, and unit files with other
                // names are downloaded but not listed.
                Messages.Clear();
                foreach (var f in FileNames)
                    Messages.Add(new UserMsg(Path.Combine(dir.FullName, f)));


                OnRepoChanged(ret);
                Done(ret);
            });
            seq.TargetId = base.TargetId; seq.Tunnel = base.TargetTunnel;
            seq.BusyString = Resources.DownloadingMessages;
            foreach (var file in files.Where(fl => !fl.Directory))
            {
                var localPath = Path.GetFullPath(Path.Combine(dir.FullName, file.name));
                // Names that resolve outside the temp folder, such as "../x.wav", are skipped
                // instead of downloaded.
                if (!IsInsideDir(localPath))
                    continue;
                seq.Add(new Transactions.RecvFile("/usr/voice/" + file.name, localPath));
            }
            seq.Start();
        }

        private bool IsInsideDir(string fullPath)
        {
            // The added separator stops a sibling folder whose name merely starts with the same
            // text, e.g. "abc2" next to "abc", from passing; the check ignores case.
            var root = dir.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(root, System.StringComparison.OrdinalIgnoreCase);
        }
        public override void SaveToDevice(System.EventHandler<RepositoryResultEventArgs> doneAction)
        {
            SetDoneAction(doneAction);
            // Lists the unit's folder first so its current files can be removed before the upload.
            var seq = new Sequence(true, (x) => //FileList was successful
            {
                if (x.Success)
                {
                    // Nothing has been loaded or created yet, so there is nothing to upload.
                    if (dir == null)
                    {
                        //Done with error
                        Done(new RepositoryResultEventArgs()
                        {
                            Success = false,
                            Info = Resources.UserMsgUploadErr
                        });
                        return;
                    }
                    var msgs = dir.GetFiles();
                    if (msgs.Count() == 0)
                    {
                        //Done with error
                        Done(new RepositoryResultEventArgs()
                        {
                            Success = false,
                            Info = Resources.UserMsgUploadErr
                        });
                        return;
                    }

                    // Its callback does not look at the outcome and always moves on to the upload.
                    var seq2 = new Sequence(false, (col) =>
                    {
                        MessagesRemoved();
                    });
                    seq2.TargetId = base.TargetId; seq2.Tunnel = base.TargetTunnel;

                    var files = (x as TransactionsColl).Transactions.First().Data as ELnFileData[];
                    if (files != null && files.Length > 0)
                    {
                        seq2.BusyString = Resources.UserMsgRemove;
                        // Every listed entry is removed, without the directory and size filter
                        // that DeleteAllMsgsInDevice applies.
                        foreach (var f in files)
                        {
                            seq2.Add(new Transactions.FileRemove("/usr/voice//" + f.name));
                        }
                        seq2.Start();
                    }
                    else
                    {
                        MessagesRemoved();
                    }
                }
                else
                {
                    //Done with error
                    Done(new RepositoryResultEventArgs()
                    {
                        Success = false,
                        Info = Resources.UserMsgUploadErr
                    });
                }
            });
            seq.TargetId = base.TargetId; seq.Tunnel = base.TargetTunnel;
            seq.Add(new Transactions.FileList("/usr/voice/"));
            seq.Start();

        }

        private void MessagesRemoved()
        {
            // sq is declared before the sequence so the progress callback can reach it, because
            // seq cannot be used inside its own initializer.
            Sequence sq = null;
            var cnt = 1;

            var seq = new Sequence(true, (col) => //Upload successful?
            {
                RepositoryResultEventArgs e;
                if (col.Success)
                {
                    e = new RepositoryResultEventArgs()
                    {
                        Success = true,
                    };
                }
                else
                {
                    e = new RepositoryResultEventArgs()
                    {
                        Success = false,
                        Info = Resources.UserMsgUploadErr
                    };
                }
                Done(e);
            },
            (tran, error, source) =>
            {
                // Each call of this callback advances the count in the busy text; with three files
                // it starts at "1/3" and the next call shows "2/3".
                sq.BusyString = string.Format(Resources.UserMsgUpload, string.Concat((++cnt).ToString(), "/",
                    sq.Transactions.Count.ToString()));
            });
            seq.TargetId = base.TargetId; seq.Tunnel = base.TargetTunnel;
            sq = seq;


            //Add file send transactions 
            foreach (var m in dir.GetFiles())
            {
                // Every file in the temp folder is sent under its own name, including any not
                // listed in FileNames.
                sq.Add(new Transactions.SendFile("/usr/voice/" + m.Name, m.FullName));
            }
            sq.BusyString = string.Format(Resources.UserMsgUpload, "1/" + sq.Transactions.Count.ToString());
            sq.Start();
        }
        /// <summary>
        /// Copies every file of the temp folder into the folder fileName, overwriting files of the
        /// same name. That folder is created even when nothing has been loaded, in which case the
        /// result is false.
        /// </summary>
        public override bool SaveToFile(string fileName)
        {
            var dir = new DirectoryInfo(fileName);
            dir.Create();
            if (this.dir == null)
            {
                return false;
            }
            foreach (var f in this.dir.GetFiles())
            {
                f.CopyTo(Path.Combine(dir.FullName, f.Name), true);
            }
            return true;
        }

        public override bool LoadFromFile(string fileName)
        {
            var dir = new DirectoryInfo(fileName);
            // A missing source folder is reported through OnRepoChanged and leaves the loaded
            // messages untouched.
            if (!dir.Exists)
            {
                OnRepoChanged(new RepositoryResultEventArgs()
                {
                    Success = false,
                    Info = Resources.DirectoryErr
                });
                return false;
            }

            if (this.dir != null)
            {
                this.dir.Delete(true);
            }

            this.dir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            this.dir.Create();
            // The local dir is the source folder and this.dir the new temp folder. Only files
            // named in FileNames are copied, and CopyTo without overwrite cannot clash because the
            // temp folder is new and empty.
            var files = dir.GetFiles().Where(f => FileNames.Contains(f.Name));

            foreach (var f in files)
            {
                f.CopyTo(Path.Combine(this.dir.FullName, f.Name));
            }

            Messages.Clear();
            foreach (var f in FileNames)
                Messages.Add(new UserMsg(Path.Combine(this.dir.FullName, f)));

            OnRepoChanged(new RepositoryResultEventArgs()
            {
                Success = true
            });

            return true;
        }

        /// <summary>
        /// Replaces the one message slot whose Name equals name with a copy of the file at
        /// fullPath. A missing file or an unknown name is reported through OnRepoChanged and
        /// returns false.
        /// </summary>
        public bool LoadFromSingleFile(string fullPath, string name)
        {
            if (!File.Exists(fullPath))
            {
                OnRepoChanged(new RepositoryResultEventArgs()
                {
                    Success = false,
                    Info = string.Format(Resources.UserMsgDownloadErr, fullPath)
                });
                return false;
            }
            var msg = this.Messages.FirstOrDefault(n => n.Name == name);
            if (msg == null)
            {
                OnRepoChanged(new RepositoryResultEventArgs()
                {
                    Success = false,
                    Info = string.Format(Resources.UserMsgDownloadErr, name)
                });
                return false;
            }
            // The copy is skipped when the source already is the slot's own path.
            if (fullPath != msg.Path)
            {
                File.Copy(fullPath, msg.Path, true);
            }
            msg = new UserMsg(msg.Path);

            OnRepoChanged(new RepositoryResultEventArgs()
            {
                Success = true
            });
            return true;
        }

        /// <summary>
        /// Starts an empty set: a new empty temp folder and twenty slots that point at files not
        /// yet present.
        /// </summary>
        public void New()
        {
            if (dir != null)
            {
                dir.Delete(true);
            }

            dir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            dir.Create();

            Messages.Clear();
            foreach (var f in FileNames)
                Messages.Add(new UserMsg(Path.Combine(dir.FullName, f)));

            OnRepoChanged(new RepositoryResultEventArgs()
            {
                Success = true
            });
        }

        public override void Dispose()
        {
            // Deletes the temp folder and everything in it before the base cleanup.
            if (dir != null)
            {
                dir.Delete(true);
            }

            base.Dispose();
        }

        public override void Reset()
        {
            // Empties the list but keeps the temp folder and its files, so SaveToDevice and
            // SaveToFile still see them.
            Messages.Clear();
            OnRepoChanged(new RepositoryResultEventArgs()
            {
                Success = true
            });

            base.Reset();
        }
        #endregion

    }
}
