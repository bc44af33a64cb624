/*
 * Models one document folder in a tree, where each Katalog sits in a Katalogi collection owned by
 * another node. It works out the folder's path on disk, creating the folder when it is missing,
 * and keeps a caption that shows the number of XML files inside. Documents come from
 * Dokumenty.Get. For an observed folder they are cached and watched, so adding or removing an item
 * recounts the caption on the UI thread of the assigned Control and refreshes the parent.
 * PobierzOperacje builds the folder's menu actions from its name; these select, delete, import,
 * sign, move, validate or send files between the Robocze, Podpisane and Skrzynka nadawcza folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Ralsavel.eDeklaracje.BO;
using DevExpress.XtraBars;
using Ralsavel.Eksploratory;


namespace Ralsavel.eDeklaracje.Filtr
{
    /// <summary>
    /// Raises PropertyChanged for Caption so bound controls redraw when the file count changes.
    /// </summary>
    public class Katalog : INotifyPropertyChanged
    {
        /// <summary>
        /// Cached document list, kept only while the folder is observed; an unobserved folder
        /// replaces it on every request.
        /// </summary>
        private Dokumenty _Dokumenty;
        private string _Estatus;
        /// <summary>
        /// Null means the caption has not been built yet, and the next read of Caption computes it
        /// from disk.
        /// </summary>
        private string _caption;
        /// <summary>
        /// Control whose thread receives caption changes and list-change callbacks; it must be set
        /// before documents change, because the handlers call Invoke on it.
        /// </summary>
        private System.Windows.Forms.Control _control;
        private Katalogi _Parent;
        /// <summary>
        /// Relative folder segment; the Sciezka property turns it into a full path.
        /// </summary>
        private string _Sciezka;
        private string _Nazwa;

        /// <summary>
        /// True unless the two-argument bool constructor is used; it decides whether the document
        /// list is cached and watched.
        /// </summary>
        private bool _Obserwacja = true;

        /// <summary>
        /// Set after the getter of Sciezka creates the folder, which stops any further existence
        /// checks. While the folder already exists it stays false, so each read checks the disk
        /// again.
        /// </summary>
        bool chk = false;
        /// <summary>
        /// Właściwość używana przez konrolki prezentujące
        /// </summary>
        public string Caption
        {
            // Computes the caption once, from the name and the recursive XML count, and returns
            // the cached text until the setter or RefreshCaption replaces it.
            get
            {
                if (_caption != null) return _caption;
                else
                {

                    int count = Directory.GetFiles(Sciezka, "*.xml", SearchOption.AllDirectories).Length;
                    _caption = string.Format("{0} ({1})", Nazwa, _filesCount);
                    return _caption;
                }
            }
            // When a Control is assigned, the notification is raised through Invoke, so
            // subscribers run on that control's thread. Otherwise it runs on the caller's thread.
            set
            {
                _caption = value;
                if (_control != null)
                {
                    _control.Invoke(new Action<object>(OnPropertyChanged), new object[] { "Caption" });
                }
                else
                {
                    OnPropertyChanged("Caption");
                }
            }
        }

        /// <summary>
        /// Counts XML files in this folder and in every folder below it, leaving out any folder
        /// whose own name is UPO. Folders nested inside a UPO folder are still listed on their own
        /// and counted. Example: a.xml, sub\b.xml and UPO\c.xml give 2.
        /// </summary>
        private int _filesCount
        {
            get
            {
                int count = 0;
                string[] directory = Directory.GetDirectories(Sciezka, "*", SearchOption.AllDirectories);
                foreach (var item in directory)
                {
                    int index = item.LastIndexOf(Path.DirectorySeparatorChar);
                    if (index > 0)
                    {
                        // The segment keeps its leading separator, which is why it is compared
                        // with the separator followed by UPO.
                        string folder = item.Substring(index, item.Length - index);
                        if (folder == Path.DirectorySeparatorChar + "UPO")
                            continue;
                    }
                    count += Directory.GetFiles(item, "*.xml").Length;
                }
                count += Directory.GetFiles(Sciezka, "*.xml").Length;
                return count;
            }

        }

        public System.Windows.Forms.Control Control
        {
            get { return _control; }
            set { _control = value; }
        }

        /// <summary>
        /// The name is used both as the display name and as the relative path segment.
        /// </summary>
        public Katalog(string name)
        {
            _Nazwa = name;
            _Sciezka = name;
        }

        /// <summary>
        /// Passing false makes PobierzDokumenty reload the list on every call without caching or
        /// listening for changes.
        /// </summary>
        public Katalog(string name, bool obserwacja)
        {
            _Nazwa = name;
            _Sciezka = name;
            _Obserwacja = obserwacja;
        }

        /// <summary>
        /// Sets the eStatus token; the folder stays observed.
        /// </summary>
        public Katalog(string name, string estatus)
        {
            _Nazwa = name;
            _Sciezka = name;
            _Estatus = estatus;
        }

        /// <summary>
        /// Właściwość token rejestru w którym zapanowany jest dany eStatus
        /// </summary>
        public string Estatus
        {
            get
            {
                return _Estatus;
            }
        }

        /// <summary>
        /// Zwraca katalog nadrzędny
        /// </summary>
        public Katalogi Parent
        {
            get
            {
                return _Parent;
            }

            set
            {
                _Parent = value;
            }
        }

        /// <summary>
        /// Created on first access with this folder as owner and reused afterwards.
        /// </summary>
        private Katalogi _PodKatalogi = null;
        /// <summary>
        /// Pobiera podkatalogi if any
        /// </summary>
        public Katalogi PodKatalogi
        {
            get
            {
                if (_PodKatalogi == null)
                    _PodKatalogi = new Katalogi(this);

                return _PodKatalogi;
            }
        }

        /// <summary>
        /// Pobiera dokumenty
        /// </summary>
        public Dokumenty Dokumenty
        {
            // Runs PobierzDokumenty on each read, so for an unobserved folder every access loads a
            // new list.
            get
            {
                return PobierzDokumenty(this.Control);
            }
        }

        /// <summary>
        /// Właściwość używana przez konrolki prezentujące
        /// </summary>
        public string Sciezka
        {
            // A nested folder lies under its grandparent's path, for example Base\Wysłane\X. A
            // top-level folder is appended directly to the application base directory, with no
            // separator added.
            get
            {
                if (Parent != null && Parent.Parent != null)
                {
                    // The parent's Sciezka is evaluated recursively here, which may also create
                    // the ancestors' folders.
                    if (!chk && !Directory.Exists(Parent.Parent.Sciezka + @"\" + _Sciezka))
                    {
                        Directory.CreateDirectory(Parent.Parent.Sciezka + @"\" + _Sciezka);
                        chk = true;
                    }
                    return Parent.Parent.Sciezka + @"\" + _Sciezka;
                }
                else
                {
                    if (!chk && !Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + _Sciezka))
                    {
                        Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + _Sciezka);
                        chk = true;
                    }
                    return AppDomain.CurrentDomain.BaseDirectory + _Sciezka;
                }
            }
        }

        /// <summary>
        /// Właściwość używana przez konrolki prezentujące
        /// </summary>
        /// <returns>nazwa </returns>
        public string Nazwa
        {
            get
            {
                return _Nazwa;
            }
        }

        /// <summary>
        /// Observed folders load once, subscribe ListChanged once and then return the cached list.
        /// Unobserved folders call Dokumenty.Get every time and never subscribe. If the path is
        /// empty, the cached value is returned unchanged, which is null before the first load.
        /// </summary>
        internal Dokumenty PobierzDokumenty(System.Windows.Forms.Control control)
        {
            // Unobserved folders skip the cache and never attach the change handler, so their
            // caption is not updated from list changes.
            if (!Obserwacja)
            {
                _Dokumenty = Dokumenty.Get(control, Sciezka, Obserwacja);
                return _Dokumenty;
            }
            if (_Dokumenty != null)
                return _Dokumenty;

            if (!string.IsNullOrEmpty(Sciezka))
            {
                _Dokumenty = Dokumenty.Get(control, Sciezka, Obserwacja);
                // The handler is attached only on the first successful load, so it is never
                // subscribed twice.
                _Dokumenty.ListChanged += new ListChangedEventHandler(_Dokumenty_ListChanged);
            }
            return _Dokumenty;
        }

        /// <summary>
        /// Only additions and deletions change the count; other change types, such as item edits,
        /// are ignored.
        /// </summary>
        void _Dokumenty_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
            {
                // Invoke runs SetCaption on the control's thread and waits for it; a null Control
                // makes this call throw.
                Control.Invoke(new Action<Object>(SetCaption), this);


            }

        }


        /// <summary>
        /// Uses the size of the document list rather than the disk count used by RefreshCaption,
        /// then asks the parent collection to refresh its captions.
        /// </summary>
        private void SetCaption(object obj)
        {

            var katalog = obj as Katalog;

            Caption = string.Format("{0} ({1})", Nazwa, katalog.Dokumenty.Count.ToString());

            if (Parent != null)
            {
                Parent.RefreshCaption();
            }
        }




        public bool Obserwacja
        {
            get { return _Obserwacja; }
        }


        /// <summary>
        /// Built once on the first call to PobierzOperacje and returned unchanged afterwards.
        /// </summary>
        List<Operacja> _Operacje = null;

        /// <summary>
        /// Every folder gets the select-all, clear-selection and delete actions. The folder name
        /// then adds extra actions: import and verify for Robocze, sign or sign-and-send for Do
        /// podpisania, send for Podpisane, and send/receive for Wysłane and Skrzynka nadawcza. Any
        /// other name gets only the three common actions.
        /// </summary>
        internal List<Operacja> PobierzOperacje()
        {
            if (_Operacje != null) return _Operacje;

            List<Operacja> operacje = new List<Operacja>();
            Operacja oper = new Operacja();
            oper.Nazwa = "Zaznacz wszystkie pliki";
            oper.Zadanie = new ItemClickEventHandler(ZaznaczWszystkiePliki);
            operacje.Add(oper);

            oper = new Operacja();
            oper.Nazwa = "Anuluj zaznaczenie plików";
            oper.Zadanie = new ItemClickEventHandler(OdznaczWszystkiePliki);
            operacje.Add(oper);

            oper = new Operacja();
            oper.Nazwa = "Usuń zaznaczone pliki";
            oper.Zadanie = new ItemClickEventHandler(UsunWszystkiePliki);
            operacje.Add(oper);

            switch (Nazwa)
            {
                case "Robocze":
                    oper = new Operacja();
                    oper.Nazwa = "Importuj pliki";
                    oper.Zadanie = new ItemClickEventHandler(ImportujPliki);
                    operacje.Add(oper);

                    oper = new Operacja();
                    oper.Nazwa = "Weryfikuj wszystkie pliki";
                    oper.Zadanie = new ItemClickEventHandler(WeryfikujPliki);
                    operacje.Add(oper);
                    break;
                case "Do podpisania":
                     oper = new Operacja();
                    oper.Nazwa = "Podpisz zaznaczone pliki";
                    oper.Zadanie = new ItemClickEventHandler(PopiszPliki);
                    operacje.Add(oper);

                    oper = new Operacja();
                    oper.Nazwa = "Podpisz i wyślij zaznaczone pliki";
                    oper.Zadanie = new ItemClickEventHandler(PopiszWyslijPliki);
                    operacje.Add(oper);
                    break;
                case "Podpisane":
                    oper = new Operacja();
                    oper.Nazwa = "Wyślij zaznaczone pliki";
                    oper.Zadanie = new ItemClickEventHandler(WyslijPliki);
                    operacje.Add(oper);
                    break;
                case "Wysłane":
                     oper = new Operacja();
                    oper.Nazwa = "Wyślij/Obierz";
                    oper.Zadanie = new ItemClickEventHandler(OdbierzUPO);
                    operacje.Add(oper);
                    break;
                case "Skrzynka nadawcza":
                     oper = new Operacja();
                    oper.Nazwa = "Wyślij/Obierz";
                    oper.Zadanie = new ItemClickEventHandler(OdbierzUPO);
                    operacje.Add(oper);
                    break;
                default:
                    break;
            }


            _Operacje = operacje;
            return _Operacje;
        }


        /// <summary>
        /// Signs the selected files from this folder into the Skrzynka nadawcza folder, refreshes
        /// that folder's caption and then starts a send/receive run.
        /// </summary>
        private void PopiszWyslijPliki(object sender, ItemClickEventArgs e)
        {
            List<string> items = new List<string>();
            StringBuilder sb = new StringBuilder();

            foreach (var item in this.Dokumenty)
            {
                if (!item.Selected) continue;
                items.Add(item.NazwaPliku);
            }

            // Returning here when nothing is selected also keeps the trailing-semicolon trim below
            // from running on an empty string, where Length - 1 would be -1 and Substring would
            // throw.
            if (items.Count == 0) return;
            foreach (var item in items)
            {
                // The name keeps its leading separator. For example, "C:\x\a.xml" becomes
                // "\a.xml".
                int index = item.LastIndexOf(Path.DirectorySeparatorChar);
                string name = item;
                if (index > 0)
                    name = item.Substring(index, item.Length - index);
                sb.Append(name + ";");
            }
            string wszystkiepliki = sb.ToString();
            // Drops the final semicolon. For example, "\a.xml;\b.xml;" becomes "\a.xml;\b.xml".
            wszystkiepliki = wszystkiepliki.Substring(0, wszystkiepliki.Length - 1);

            // The library receives the source folder, the semicolon-separated names, the
            // destination folder and "signed.xml"; the returned string is not examined.
            string result = WaproeDeklaracjeLibrary.EDeklaracje.PodpisPliki(this.Sciezka, wszystkiepliki, Filtr.Katalogi.PobierzKatalogi().PodKatalogiDict["Skrzynka nadawcza"].Sciezka, "signed.xml");

            Filtr.Katalogi.PobierzKatalogi().PodKatalogiDict["Skrzynka nadawcza"].RefreshCaption();

            Scheduler.Bramka bramka = Scheduler.Bramka.CreateInstance();

            bramka.WysljiObierz();
        }



        /// <summary>
        /// Works the same way as the sign-and-send action, but puts the signed output in Podpisane
        /// and does not start sending.
        /// </summary>
        private void PopiszPliki(object sender, ItemClickEventArgs e)
        {
            List<string> items = new List<string>();
            StringBuilder sb = new StringBuilder();

            foreach (var item in this.Dokumenty)
            {
                if (!item.Selected) continue;
                items.Add(item.NazwaPliku);
            }

            if (items.Count == 0) return;
            foreach (var item in items)
            {
                int index = item.LastIndexOf(Path.DirectorySeparatorChar);
                string name = item;
                if (index > 0)
                    name = item.Substring(index, item.Length - index);
                sb.Append(name + ";");
            }
            string wszystkiepliki = sb.ToString();
            wszystkiepliki = wszystkiepliki.Substring(0, wszystkiepliki.Length - 1);

            string result = WaproeDeklaracjeLibrary.EDeklaracje.PodpisPliki(this.Sciezka, wszystkiepliki, Filtr.Katalogi.PobierzKatalogi().PodKatalogiDict["Podpisane"].Sciezka, "signed.xml");

            Filtr.Katalogi.PobierzKatalogi().PodKatalogiDict["Podpisane"].RefreshCaption();
        }

        /// <summary>
        /// Moves each selected file into Skrzynka nadawcza, keeping its file name, and then starts
        /// sending. There is no empty check, so a send/receive run starts even when nothing is
        /// selected.
        /// </summary>
        private void WyslijPliki(object sender, ItemClickEventArgs e)
        {
            List<string> items = new List<string>();
            

            // Paths are gathered first, so the files are moved only after enumeration of Dokumenty
            // has finished.
            foreach (var item in this.Dokumenty)
            {
                if (!item.Selected) continue;
                items.Add(item.NazwaPliku);
            }

            foreach (var item in items)
            {
                int index = item.LastIndexOf(Path.DirectorySeparatorChar);
                string name = item;
                if (index > 0)
                    name = item.Substring(index, item.Length - index);
                // name already starts with a separator, so it is appended to the folder path
                // directly.
                string destination = Filtr.Katalogi.PobierzKatalogi().PodKatalogiDict["Skrzynka nadawcza"].Sciezka + name;
                // File.Move throws if a file with that name already exists in the outbox, which
                // stops the remaining moves and the send.
                File.Move(item, destination);
                // Runs after every single move, so the outbox count updates file by file.
                Filtr.Katalogi.PobierzKatalogi().PodKatalogiDict["Skrzynka nadawcza"].RefreshCaption();
            }

            Scheduler.Bramka bramka = Scheduler.Bramka.CreateInstance();

            bramka.WysljiObierz();
        }

        /// <summary>
        /// Items that are already selected are skipped, so their Selected setter is not assigned
        /// again.
        /// </summary>
        private void ZaznaczWszystkiePliki(object sender, ItemClickEventArgs e)
        {
            foreach (var item in this.Dokumenty)
            {
                if (item.Selected) continue;
                item.Selected = true;
            }

        }

        private void OdznaczWszystkiePliki(object sender, ItemClickEventArgs e)
        {
            foreach (var item in this.Dokumenty)
            {
                if (item.Selected) item.Selected = false;
            }
        }

        /// <summary>
        /// Deletes the selected files from disk; the paths are collected first so deletion does not
        /// run during enumeration.
        /// </summary>
        private void UsunWszystkiePliki(object sender, ItemClickEventArgs e)
        {
            List<string> items = new List<string>();
            foreach (var item in this.Dokumenty)
            {
                if (!item.Selected) continue;
                items.Add(item.NazwaPliku);
            }
            foreach (var item in items)
            {
                File.Delete(item);
            }
        }

        /// <summary>
        /// Scans the user directory for folders whose names start with Fir and moves every XML file
        /// found in their Export\Pit subfolder into Robocze.
        /// </summary>
        private void ImportujPliki(object sender, ItemClickEventArgs e)
        {
            string[] folders = Directory.GetDirectories(Ralsavel.eDeklaracje.Config.Konfiguracja.PobierzKatalogUzytkownika(), "Fir*");
            foreach (var folder in folders)
            {
                string dir = System.IO.Path.Combine(folder, "Export", "Pit");
                // For one configured application name, the XML files are read from the Fir folder
                // itself rather than from Export\Pit.
                if (Ralsavel.eDeklaracje.Config.Konfiguracja.NazwaAplikacji == "WF-FaKir dla Windows") dir = folder;

                if (!Directory.Exists(dir)) continue;

                string[] xmls = System.IO.Directory.GetFiles(dir, "*.xml");
                foreach (var file in xmls)
                {
                    string destination;
                    try
                    {
                        // Each imported file gets a new name of 32 hexadecimal digits from a fresh
                        // GUID, so file names coming from different source folders never clash.
                        destination = System.IO.Path.Combine(Filtr.Katalogi.PobierzKatalogi().PodKatalogiDict["Robocze"].Sciezka, System.Guid.NewGuid().ToString("N") + ".xml");
                        System.IO.File.Move(file, destination);
                    }
                    catch
                    { }
                }
            }

        }

        /// <summary>
        /// Starts the same send/receive run used after sending; it is offered in the Wysłane and
        /// Skrzynka nadawcza folders.
        /// </summary>
        private void OdbierzUPO(object sender, ItemClickEventArgs e)
        {
            Scheduler.Bramka.CreateInstance().WysljiObierz();
        }

        /// <summary>
        /// Starts validation through the shared Walidacja instance.
        /// </summary>
        private void WeryfikujPliki(object sender, ItemClickEventArgs e)
        {

            Scheduler.Walidacja.CreateInstance().Waliduj();


        }



        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes an object so it matches the Action&lt;object&gt; passed to Control.Invoke in the
        /// Caption setter.
        /// </summary>
        protected void OnPropertyChanged(object name)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs((string)name));
            }
        }

        #endregion

        internal void RefreshCaption()
        {
            // Counts as Caption does, UPO subfolders left out. It then refreshes the grandparent
            // Katalog as well, so totals propagate upward.
            Caption = string.Format("{0} ({1})", Nazwa, _filesCount);
            if(Parent!=null && Parent.Parent!=null) Parent.Parent.RefreshCaption();
        }
    }
}
