// Replacement for WaproeDeklaracjeLibrary, which no registry serves; only the two members that the
// program calls. WalidujPlik validates for real with System.Xml. PodpisPliki is a stand-in for
// signing with a certificate device: it moves the files and makes no signature.
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace WaproeDeklaracjeLibrary
{
    public static class EDeklaracje
    {
        /// <summary>
        /// Sprawdza plik względem schematu xsd, a gdy go nie podano, względem schematu wskazanego
        /// w korzeniu pliku. Zwraca "" dla poprawnego pliku, w przeciwnym razie opis błędów.
        /// </summary>
        public static string WalidujPlik(string plik, string xsd)
        {
            if (string.IsNullOrEmpty(xsd))
                xsd = SchematPliku(plik);
            if (string.IsNullOrEmpty(xsd))
                return "Plik nie wskazuje schematu (xsi:noNamespaceSchemaLocation ani xsi:schemaLocation).";

            StringBuilder bledy = new StringBuilder();
            XmlReaderSettings ustawienia = new XmlReaderSettings();
            ustawienia.ValidationType = ValidationType.Schema;
            ustawienia.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            ustawienia.ValidationEventHandler += delegate(object sender, ValidationEventArgs e) { bledy.AppendLine(e.Message); };
            ustawienia.Schemas.Add(null, xsd);
            using (XmlReader reader = XmlReader.Create(plik, ustawienia))
            {
                while (reader.Read()) { }
            }
            return bledy.ToString();
        }

        private static string SchematPliku(string plik)
        {
            using (XmlReader reader = XmlReader.Create(plik))
            {
                reader.MoveToContent();
                string lokalizacja = reader.GetAttribute("noNamespaceSchemaLocation", XmlSchema.InstanceNamespace);
                string[] pary = (reader.GetAttribute("schemaLocation", XmlSchema.InstanceNamespace) ?? "")
                    .Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; lokalizacja == null && i + 1 < pary.Length; i += 2)
                {
                    if (pary[i] == reader.NamespaceURI) lokalizacja = pary[i + 1];
                }
                if (lokalizacja == null) return null;
                return new Uri(new Uri(Path.GetFullPath(plik)), lokalizacja).AbsoluteUri;
            }
        }

        /// <summary>
        /// Przenosi pliki z listy (nazwy rozdzielone ';') z katalogu do katalogu docelowego pod ich
        /// własnymi nazwami, bez podpisu; nazwa pliku podpisu nie jest tu używana.
        /// </summary>
        public static string PodpisPliki(string katalog, string pliki, string docelowy, string nazwa)
        {
            StringBuilder raport = new StringBuilder();
            foreach (string plik in pliki.Split(';'))
            {
                string nazwaPliku = Path.GetFileName(plik);
                string cel = Path.Combine(docelowy, nazwaPliku);
                if (File.Exists(cel))
                    File.Delete(cel);
                File.Move(Path.Combine(katalog, nazwaPliku), cel);
                raport.AppendLine(nazwaPliku + ": przeniesiony bez podpisu do " + docelowy);
            }
            return raport.ToString();
        }
    }
}
