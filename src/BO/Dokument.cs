/*
 * Represents one declaration file on disk as a CSLA business object that a list can bind to.
 * DataPortal_Fetch or GetChild load the path, the parent folder and the UTC write time. Header
 * fields such as Nazwa, Platnik, Rok or OkresOd stay unread until ReadName parses the XML header,
 * normally on a pool thread started by BeginReadName, and hands each value to the UI thread of the
 * given control. UPOFile and ErrorFile are found lazily by probing the disk, and UPO turns their
 * presence into the text of an action. Status, NazwaPlikuBezSciezki and PobierzRefId derive values
 * from the stored path.
 */
using System;
using System.IO;
using Csla;
using System.Windows.Forms;
using Ralsavel.eDeklaracje.Filtr;

namespace Ralsavel.eDeklaracje.BO
{
    public class Dokument : Csla.Core.BusinessBase
    {


        /// <summary>
        /// Nazwa is "..." until ReadName replaces it with the name read from the file header.
        /// </summary>
        public Dokument()
        {
            Nazwa = "...";
        }

        private static PropertyInfo<string> NazwaProperty =
            RegisterProperty<string>(typeof(Dokument), new PropertyInfo<string>("Nazwa"));

        public string Nazwa
        {
            get { return GetProperty<string>(NazwaProperty); }
            set { SetProperty<string>(NazwaProperty, value); }
        }

        private static PropertyInfo<string> TrescProperty =
            RegisterProperty<string>(typeof(Dokument), new PropertyInfo<string>("Tresc"));

        public string Tresc
        {
            get { return GetProperty<string>(TrescProperty); }
            set { SetProperty<string>(TrescProperty, value); }
        }

        private static PropertyInfo<string> KatalogProperty =
            RegisterProperty<string>(typeof(Dokument), new PropertyInfo<string>("Katalog"));

        public string Katalog
        {
            get { return GetProperty<string>(KatalogProperty); }
            set { SetProperty<string>(KatalogProperty, value); }
        }

        private static PropertyInfo<string> NazwaPlikuProperty =
            RegisterProperty<string>(typeof(Dokument), new PropertyInfo<string>("NazwaPliku"));

        public string NazwaPliku
        {
            get { return GetProperty<string>(NazwaPlikuProperty); }
            set { SetProperty<string>(NazwaPlikuProperty, value); }
        }

        private static PropertyInfo<string> TypPlikuProperty =
            RegisterProperty<string>(typeof(Dokument), new PropertyInfo<string>("TypPliku"));

        public string TypPliku
        {
            get { return GetProperty<string>(TypPlikuProperty); }
            set { SetProperty<string>(TypPlikuProperty, value); }
        }

        private static PropertyInfo<DateTime> DataModyfikacjiProperty =
            RegisterProperty<DateTime>(typeof(Dokument), new PropertyInfo<DateTime>("DataModyfikacji"));

        /// <summary>
        /// Read-only to callers: DataPortal_Fetch fills it with LoadProperty and Refresh updates
        /// it.
        /// </summary>
        public DateTime DataModyfikacji
        {
            get { return GetProperty<DateTime>(DataModyfikacjiProperty); }
        }

        private static PropertyInfo<string> NipPlatnikaProperty =
            RegisterProperty<string>(typeof(Dokument), new PropertyInfo<string>("NipPlatnika"));

        public string NipPlatnika
        {
            get { return GetProperty<string>(NipPlatnikaProperty); }
            set { SetProperty<string>(NipPlatnikaProperty, value); }
        }

        private static PropertyInfo<int?> RokProperty =
            RegisterProperty<int?>(typeof(Dokument), new PropertyInfo<int?>("Rok"));

        public int? Rok
        {
            get { return GetProperty<int?>(RokProperty); }
            set { SetProperty<int?>(RokProperty, value); }
        }

        private static PropertyInfo<bool> SelectedProperty =
            RegisterProperty<bool>(typeof(Dokument), new PropertyInfo<bool>("Selected"));

        public bool Selected
        {
            get { return GetProperty<bool>(SelectedProperty); }
            set { SetProperty<bool>(SelectedProperty, value); }
        }
        private static PropertyInfo<string> PlatnikProperty =
            RegisterProperty<string>(typeof(Dokument), new PropertyInfo<string>("Platnik"));

        public string Platnik
        {
            get { return GetProperty<string>(PlatnikProperty); }
            set { SetProperty<string>(PlatnikProperty, value); }
        }

        private static PropertyInfo<DateTime?> OkresOdProperty =
            RegisterProperty<DateTime?>(typeof(Dokument), new PropertyInfo<DateTime?>("OkresOd"));

        public DateTime? OkresOd
        {
            get { return GetProperty<DateTime?>(OkresOdProperty); }
            set { SetProperty<DateTime?>(OkresOdProperty, value); }
        }

        private static PropertyInfo<DateTime?> OkresDoProperty =
            RegisterProperty<DateTime?>(typeof(Dokument), new PropertyInfo<DateTime?>("OkresDo"));

        public DateTime? OkresDo
        {
            get { return GetProperty<DateTime?>(OkresDoProperty); }
            set { SetProperty<DateTime?>(OkresDoProperty, value); }
        }

        private static PropertyInfo<bool> KorektaProperty =
            RegisterProperty<bool>(typeof(Dokument), new PropertyInfo<bool>("Korekta"));

        public bool Korekta
        {
            get { return GetProperty<bool>(KorektaProperty); }
            set { SetProperty<bool>(KorektaProperty, value); }
        }
        private static PropertyInfo<string> PodatnikProperty =
            RegisterProperty<string>(typeof(Dokument), new PropertyInfo<string>("Podatnik"));

        public string Podatnik
        {
            get { return GetProperty<string>(PodatnikProperty); }
            set { SetProperty<string>(PodatnikProperty, value); }
        }

        private static PropertyInfo<string> NipPodatnikaProperty =
            RegisterProperty<string>(typeof(Dokument), new PropertyInfo<string>("NipPodatnika"));

        public string NipPodatnika
        {
            get { return GetProperty<string>(NipPodatnikaProperty); }
            set { SetProperty<string>(NipPodatnikaProperty, value); }
        }

        private static PropertyInfo<string> UPOProperty =
            RegisterProperty<string>(typeof(Dokument), new PropertyInfo<string>("UPO"));

        /// <summary>
        /// When a file exists the getter ignores the stored value. An existing UPO file wins and
        /// gives "Drukuj UPO". Otherwise an error file gives "Pokaż błędy". Only when neither is
        /// found is the value assigned through the setter returned. Every read therefore reaches
        /// the disk through UPOFile and ErrorFile.
        /// </summary>
        public string UPO
        {
            get
            {
                if (!string.IsNullOrEmpty(UPOFile))
                {
                    return "Drukuj UPO";
                }
                else if (!string.IsNullOrEmpty(ErrorFile))
                {
                    return "Pokaż błędy";
                }
                else
                    return GetProperty<string>(UPOProperty);
            }
            set { SetProperty<string>(UPOProperty, value); }
        }

        private static PropertyInfo<string> UPOFileProperty =
            RegisterProperty<string>(typeof(Dokument), new PropertyInfo<string>("UPOFile"));

        public string UPOFile
        {
            get
            {
                // The path is probed only while no value is held for the field. Once a found file
                // is stored, or a value is assigned, later reads skip the disk check. A missing
                // file stores nothing, so the next read probes again.
                if (!FieldManager.FieldExists(UPOFileProperty))
                {
                    // The path is built from the folder registered as "Wysłane", a UPO subfolder
                    // and the reference id from the file name. For example, a file
                    // C:\dane\deklaracja.abc.xml maps to ...\UPO\abc.xml.
                    string upoFile = Katalogi.PobierzKatalogi().PodKatalogiDict["Wysłane"].Sciezka+"\\UPO\\" + PobierzRefId() + ".xml";
                    if (System.IO.File.Exists(upoFile))
                    {
                        SetProperty<string>(UPOFileProperty, upoFile);
                    }
                }
                return GetProperty<string>(UPOFileProperty);
            }
            set { SetProperty<string>(UPOFileProperty, value); }
        }

        private static PropertyInfo<string> ErrorFileProperty =
            RegisterProperty<string>(typeof(Dokument), new PropertyInfo<string>("ErrorFile"));

        public string ErrorFile
        {
            get
            {
                // Same lazy probe as UPOFile. The error file is expected beside the declaration,
                // with ".err" appended to the full name, so a.xml gives a.xml.err. This is the
                // name Walidacja writes when it rejects a file.
                if (!FieldManager.FieldExists(ErrorFileProperty))
                {
                    string errFile = NazwaPliku+".err";
                    if (System.IO.File.Exists(errFile))
                    {
                        SetProperty<string>(ErrorFileProperty, errFile);
                    }
                }
                return GetProperty<string>(ErrorFileProperty);
            }
            set { SetProperty<string>(ErrorFileProperty, value); }
        }


        private string _status;
        /// <summary>
        /// Returns the name of the folder holding the file, so C:\dane\Robocze\a.xml gives Robocze.
        /// It is recomputed from NazwaPliku on every read.
        /// </summary>
        public string Status
        {
            get
            {
                try
                {
                    // A null NazwaPliku makes GetDirectoryName return null and the next call
                    // throw, and the catch turns that into an empty status.
                    string sciezka = Path.GetDirectoryName(NazwaPliku);
                    int ostatni = sciezka.LastIndexOf(Path.DirectorySeparatorChar);
                    _status = sciezka.Substring(ostatni + 1, sciezka.Length - ostatni - 1);
                }
                catch
                {
                    _status = string.Empty;
                }
                return _status;
            }
        }
        /// <summary>
        /// Both overloads load the same three values; this one takes the path wrapped in CSLA
        /// single-value criteria. LoadProperty sets values without marking the object dirty or
        /// running rules. The path must contain a directory separator, because Katalog is cut at
        /// the last one and a LastIndexOf result of -1 would make Substring throw.
        /// </summary>
        private void DataPortal_Fetch(SingleCriteria<Dokument, string> nazwapliku)
        {
            LoadProperty<DateTime>(DataModyfikacjiProperty, System.IO.File.GetLastWriteTimeUtc(nazwapliku.Value));
            LoadProperty<string>(NazwaPlikuProperty, nazwapliku.Value);
            int ostatni = NazwaPliku.LastIndexOf(Path.DirectorySeparatorChar);
            // For C:\dane\Robocze\a.xml, Katalog becomes C:\dane\Robocze, without the trailing
            // separator.
            LoadProperty<string>(KatalogProperty, NazwaPliku.Substring(0, ostatni));
        }
        /// <summary>
        /// GetChild calls this overload directly, not through the data portal.
        /// </summary>
        private void DataPortal_Fetch(string nazwaPliku)
        {
            LoadProperty<DateTime>(DataModyfikacjiProperty, System.IO.File.GetLastWriteTimeUtc(nazwaPliku));
            LoadProperty<string>(NazwaPlikuProperty, nazwaPliku);
            int ostatni = NazwaPliku.LastIndexOf(Path.DirectorySeparatorChar);
            LoadProperty<string>(KatalogProperty, NazwaPliku.Substring(0, ostatni));
        }

        /// <summary>
        /// Re-reads the write time with SetProperty, so unlike the fetch this marks the object
        /// changed and raises property change notification.
        /// </summary>
        public void Refresh()
        {
            SetProperty<DateTime>(DataModyfikacjiProperty, System.IO.File.GetLastWriteTimeUtc(NazwaPliku));
        }
        /// <summary>
        /// Loads a document synchronously and marks it as a child, so it belongs to a parent
        /// collection and is not saved on its own. Header fields are not read here; BeginReadName
        /// does that separately.
        /// </summary>
        internal static Dokument GetChild(string nazwapliku, Control control)
        {
            Dokument child = new Dokument();
            child.DataPortal_Fetch(nazwapliku);
            child.MarkAsChild();
            return child;
        }

        #region Glowka pliku xml
        /// <summary>
        /// Starts ReadName on a thread-pool thread through the delegate's asynchronous invoke and
        /// returns at once, with no completion callback.
        /// </summary>
        public void BeginReadName(Control control)
        {
            Action<Control> Delegat = ReadName;
            Delegat.BeginInvoke(control, null, null);
        }

        /// <summary>
        /// Reads the header through IDeklaracjaFabryka and copies its values into the properties.
        /// Each value is read on the calling thread, but each setter runs through control.Invoke.
        /// Invoke blocks until the control's UI thread has run the setter, so change events reach
        /// bound controls on their own thread. Nothing is set when no header is returned or control
        /// is null.
        /// </summary>
        internal void ReadName(Control control)
        {
            System.Threading.Thread.Sleep(50);
            INaglowekDeklaracji naglowek = IDeklaracjaFabryka.PobierzINaglowek(NazwaPliku);
            if (naglowek == null) return;
            if (control != null)
            {
                control.Invoke(new Action<string>(SetNazwa), naglowek.PobierzNazwe());
                control.Invoke(new Action<string>(SetPlatnik), naglowek.PobierzPlatnika());
                control.Invoke(new Action<string>(SetNipPlatnika), naglowek.PobierzNipPlatnika());
                control.Invoke(new Action<string>(SetPodatnik), naglowek.PobierzPodatnika());
                control.Invoke(new Action<string>(SetNipPodatnika), naglowek.PobierzNipPodatnika());
                control.Invoke(new Action<int?>(SetRok), naglowek.PobierzRok());
                control.Invoke(new Action<DateTime?>(SetOkresOd), naglowek.PobierzOkresOd());
                control.Invoke(new Action<DateTime?>(SetOkresDo), naglowek.PobierzOkresDo());
                control.Invoke(new Action<bool>(SetKorekta), naglowek.PobierzKorekta());
            }
        }

        /// <summary>
        /// These one-argument setters give control.Invoke a typed delegate per property, and each
        /// uses SetProperty so bindings see the change.
        /// </summary>
        private void SetNazwa(string tekst)
        {
            SetProperty<string>(NazwaProperty, tekst);
        }
        private void SetTypPliku(string tekst)
        {
            SetProperty<string>(TypPlikuProperty, tekst);
        }
        private void SetPlatnik(string tekst)
        {
            SetProperty<string>(PlatnikProperty, tekst);
        }
        private void SetNipPlatnika(string tekst)
        {
            SetProperty<string>(NipPlatnikaProperty, tekst);
        }
        private void SetPodatnik(string tekst)
        {
            SetProperty<string>(PodatnikProperty, tekst);
        }
        private void SetNipPodatnika(string tekst)
        {
            SetProperty<string>(NipPodatnikaProperty, tekst);
        }
        private void SetRok(int? tekst)
        {
            SetProperty<int?>(RokProperty, tekst);
        }
        private void SetOkresOd(DateTime? tekst)
        {
            SetProperty<DateTime?>(OkresOdProperty, tekst);
        }
        private void SetOkresDo(DateTime? tekst)
        {
            SetProperty<DateTime?>(OkresDoProperty, tekst);
        }
        private void SetKorekta(bool tekst)
        {
            SetProperty<bool>(KorektaProperty, tekst);
        }
        #endregion
        public void MethodName()
        {

        }



        private string _nazwaBezSciezki;
        /// <summary>
        /// Returns the part after the last separator, so C:\dane\a.xml gives a.xml. The result is
        /// cached on the first call, and a later change to NazwaPliku is not reflected. When the
        /// separator is missing or at index 0, the whole NazwaPliku is returned.
        /// </summary>
        public string NazwaPlikuBezSciezki()
        {
            if (_nazwaBezSciezki != null) return _nazwaBezSciezki;
            _nazwaBezSciezki = NazwaPliku;
            int ostatnia = _nazwaBezSciezki.LastIndexOf(Path.DirectorySeparatorChar);
            if (ostatnia > 0) _nazwaBezSciezki =
              _nazwaBezSciezki.Substring(ostatnia + 1, _nazwaBezSciezki.Length - ostatnia - 1);
            return _nazwaBezSciezki;
        }

        private string _refid;
        /// <summary>
        /// Drops the last four characters, such as ".xml", and returns the text after the last
        /// remaining dot: C:\dane\deklaracja.abc.xml gives abc. With no dot after index 0, the
        /// field keeps what it held before, which is null on the first call.
        /// </summary>
        internal string PobierzRefId()
        {
            string nazwa = NazwaPliku.Substring(0,NazwaPliku.Length-4);
            int ostatnia = nazwa.LastIndexOf('.');
            if (ostatnia > 0) _refid =
              nazwa.Substring(ostatnia+1, nazwa.Length-ostatnia-1);
            return _refid;
        }


        internal Upo PobierzUPO()
        {
            // Passes UPOFile, which is null when no UPO file was found.
            Upo upo = new Upo(UPOFile);
            return upo;
        }

        /// <summary>
        /// Returns the whole text of the error file. It expects ErrorFile to name an existing file,
        /// because StreamReader throws on a null or missing path.
        /// </summary>
        internal string PobierzBlad()
        {
            using (System.IO.TextReader reader = new System.IO.StreamReader(ErrorFile))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
