/*
 * Keeps a bindable list of declaration documents built from the XML files in one or more folders,
 * plus a path-keyed dictionary for fast lookup. A factory sets the watch and subfolder flags, then
 * calls a fetch method that loads the files with list-change events muted. When watching is on, a
 * background thread asks each document to read its name, and FileSystemWatcher events keep the
 * list in step with the disk. Watcher callbacks are marshalled through Control.Invoke, so the list
 * and dictionary change on the control's thread; a watching instance therefore needs a live
 * Control.
 */
using System;
using System.Collections.Generic;

namespace Ralsavel.eDeklaracje.BO
{
    using Csla;
    using System.Configuration;
    using System.IO;
    using System.Threading;
    using System.ComponentModel.Design;

    [Serializable()]
    public class Dokumenty : BusinessListBase<Dokumenty, Dokument>
    {
        /// <summary>
        /// UI control used for Invoke and handed to each Dokument; it is excluded from
        /// serialization.
        /// </summary>
        [NonSerialized]
        public System.Windows.Forms.Control Control;
        /// <summary>
        /// Maps a file path to its Dokument; it must match the list contents for the rename, remove
        /// and refresh handlers to find entries.
        /// </summary>
        private Dictionary<string, Dokument> _Dictionnary;
        private bool _obserwacja = true;
        bool _podkatalog = false;

        /// <summary>
        /// Loads the two folders named by the appSettings keys "dopodpisu" and "podpisane" and
        /// watches them.
        /// </summary>
        public static Dokumenty Get(System.Windows.Forms.Control control)
        {
            Dokumenty c = new Dokumenty();
            c.Control = control;
            c.DataPortal_Fetch();
            return c;
        }

        public static Dokumenty Get(System.Windows.Forms.Control control, string katalog, bool obserwacja)
        {
            Dokumenty c = new Dokumenty();
            c._obserwacja = obserwacja;
            c.Control = control;
            c.DataPortal_Fetch(katalog);
            return c;
        }

        /// <summary>
        /// Recursive, one-off load: subfolders are searched, no watcher is enabled, no name thread
        /// is started, and no Control is needed.
        /// </summary>
        public static Dokumenty PobierzWszystkieDokumenty(string katalog)
        {
            Dokumenty c = new Dokumenty();
            c._obserwacja = false;
            c.Control = null;
            c._podkatalog = true;
            c.DataPortal_Fetch(katalog);
            return c;
        }

        private void DataPortal_Fetch(string katalog)
        {
            _Dictionnary = new Dictionary<string, Dokument>();
            // Muting list-change notifications during the bulk load avoids one notification per
            // file.
            RaiseListChangedEvents = false;
            AddFilies(katalog);
            RaiseListChangedEvents = true;

            if (_obserwacja)
            {
                // The name reading runs off the calling thread, so the fetch returns before names
                // are filled in.
                Thread t = new Thread(new ThreadStart(RunGetName));
                t.Start();
            }
        }

        private void DataPortal_Fetch()
        {
            _Dictionnary = new Dictionary<string, Dokument>();
            RaiseListChangedEvents = false;
            string dopodpisu = System.Configuration.ConfigurationManager.AppSettings["dopodpisu"];
            string podpisane = System.Configuration.ConfigurationManager.AppSettings["podpisane"];
            AddFilies(dopodpisu);
            AddFilies(podpisane);
            RaiseListChangedEvents = true;

            if (_obserwacja)
            {
                Thread t = new Thread(new ThreadStart(RunGetName));
                t.Start();
            }
        }

        private void RunGetName()
        {
            GetName(null);
        }

        /// <summary>
        /// Runs on the worker thread. The count is taken once, but the list can shrink through
        /// watcher deletions, so each index is rechecked; an exception from one document is
        /// swallowed so the rest are still processed.
        /// </summary>
        private void GetName(object obj)
        {
            int count = Count;
            for (int i = 0; i < count; i++)
                try
                {
                    if (i >= Count)
                        return;
                    this[i].BeginReadName(Control);
                }
                catch (Exception)
                {
                }
        }

        #region Add Filies
        private void AddFilies(string katalog)
        {
            if (System.IO.Directory.Exists(katalog))
            {
                // The watcher lives only through its event subscriptions, and it raises events
                // only when observation is on.
                System.IO.FileSystemWatcher fsw = new System.IO.FileSystemWatcher(katalog, @"*.xml");
                fsw.Changed += new FileSystemEventHandler(fsw_Changed);
                fsw.Deleted += new FileSystemEventHandler(fsw_Deleted);
                fsw.Created += new FileSystemEventHandler(fsw_Created);
                fsw.Renamed += new RenamedEventHandler(fsw_Renamed);

                string[] filies = null;
                // Without the subfolder flag only the folder's top level is searched.
                if (!_podkatalog)
                    filies = Directory.GetFiles(katalog, @"*.xml");
                else
                    filies = Directory.GetFiles(katalog, @"*.xml",SearchOption.AllDirectories);

                Dokument d ;
                foreach (string s in filies)
                {
                    d = Dokument.GetChild(s, this.Control);
                    base.Add(d);
                    // Dictionary.Add throws on a repeated key, so the same file name must not be
                    // loaded twice into one instance.
                    _Dictionnary.Add(d.NazwaPliku, d);
                }


                if (_obserwacja)
                {
                    fsw.EnableRaisingEvents = true;
                }
            }
        }
        #endregion

        #region FSW

        private void fsw_Renamed(object sender, RenamedEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Renamed)
            {
                // Invoke blocks the watcher thread until the handler has run on the UI thread.
                Control.Invoke(new Action<RenamedEventArgs>(RenameDokument), e);
            }
        }

        private void fsw_Created(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Created)
            {
                Control.Invoke(new Action<object>(CreateDokument), e.FullPath);
            }
        }

        private void fsw_Deleted(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Deleted)
            {
                Control.Invoke(new Action<object>(RemoveDokument), e.FullPath);
            }
        }

        private void fsw_Changed(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Changed)
            {
                Control.Invoke(new Action<object>(Refresh), e.FullPath);
            }
        }

        void Refresh(object obj)
        {
            Dokument d;
            if (_Dictionnary.TryGetValue((string)obj, out d))
                d.Refresh();
        }

        void RemoveDokument(object obj)
        {
            // The indexer throws KeyNotFoundException for a path that is not tracked.
            Dokument d = _Dictionnary[(string)obj];
            _Dictionnary.Remove((string)obj);
            base.Remove(d);
        }
        void CreateDokument(object obj)
        {
            Dokument d = Dokument.GetChild((string)obj, this.Control);
            _Dictionnary.Add((string)obj, d);
            base.Add(d);
            d.BeginReadName(this.Control);
        }
        void RenameDokument(System.IO.RenamedEventArgs obj)
        {
            Dokument d;
            // A rename from an untracked path, such as a file renamed to .xml from another
            // extension, is handled as a new document.
            if (!_Dictionnary.TryGetValue(obj.OldFullPath, out d))
            {
                CreateDokument(obj.FullPath);
                return;
            }
            _Dictionnary.Remove(obj.OldFullPath);
            _Dictionnary.Add(obj.FullPath, d);
            d.NazwaPliku = obj.FullPath;
        }
        #endregion

    }
}
