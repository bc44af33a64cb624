/*
 * Loads a receipt XML and copies five child elements of the Potwierdzenie root into read-only
 * properties, each empty when its element is missing. ToString lays the values out as printable
 * text.
 */
using System.Xml.XPath;

namespace Ralsavel.eDeklaracje.BO
{
    /// <summary>
    /// Urzędowe Poświadczenie Odbioru (UPO) odczytane z pliku potwierdzenia z bramki.
    /// </summary>
    public class Upo
    {
        public Upo(string plik)
        {
            XPathNavigator nav = new XPathDocument(plik).CreateNavigator();
            NumerReferencyjny = Pole(nav, "NumerReferencyjny");
            DataWplyniecia = Pole(nav, "DataWplyniecia");
            KodFormularza = Pole(nav, "KodFormularza");
            NIP = Pole(nav, "NIP");
            SkrotDokumentu = Pole(nav, "SkrotDokumentu");
        }

        public string NumerReferencyjny { get; private set; }
        public string DataWplyniecia { get; private set; }
        public string KodFormularza { get; private set; }
        public string NIP { get; private set; }
        public string SkrotDokumentu { get; private set; }

        private static string Pole(XPathNavigator nav, string nazwa)
        {
            // The path has no prefix, so it matches only elements without a namespace; a
            // namespaced Potwierdzenie leaves every field empty.
            XPathNavigator pole = nav.SelectSingleNode("/Potwierdzenie/" + nazwa);
            return pole == null ? string.Empty : pole.Value;
        }

        public override string ToString()
        {
            // The lines are joined with CRLF, with a blank line after the title. OknoGlowne draws
            // this whole string onto one print page.
            return "Urzędowe Poświadczenie Odbioru\r\n\r\n"
                + "Numer referencyjny: " + NumerReferencyjny + "\r\n"
                + "Data wpłynięcia: " + DataWplyniecia + "\r\n"
                + "Kod formularza: " + KodFormularza + "\r\n"
                + "NIP: " + NIP + "\r\n"
                + "Skrót dokumentu (SHA-256): " + SkrotDokumentu;
        }
    }
}
