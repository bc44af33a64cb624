/*
 * Reads the taxpayer's name, tax number and monthly reporting period from a declaration XML
 * document using absolute XPath queries. The methods share only the stored navigator, so they can
 * be called in any order. Person data is sought first under OsobaFizyczna, then under
 * OsobaNiefizyczna.
 */
using System;
using System.Xml.XPath;

namespace Ralsavel.eDeklaracje.BO
{
    public class Vat7 : DeklaracjaBase, INaglowekDeklaracji
    {
        /// <summary>
        /// The navigator is kept for every later lookup, and because each query uses an absolute
        /// path it may be positioned on any node of the document.
        /// </summary>
        public Vat7(XPathNavigator nav)
        {
            this.nav = nav;
        }
        public override string PobierzPodatnika()
        {
            // osoby fizyczne: Nazwisko, ImiePierwsze
            // osoby niefizyczne: PelnaNazwa
            XPathNavigator nazwisko = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/Nazwisko");
            if (nazwisko != null)
            {
                XPathNavigator imie = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/ImiePierwsze");
                // For a natural person the result is the surname, one space, then the first name.
                return nazwisko.Value + " " + imie.Value;
            }
            nazwisko = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaNiefizyczna/PelnaNazwa");
            return nazwisko.Value;
        }
        public override string PobierzNipPodatnika()
        {
            XPathNavigator nip = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/NIP");
            if(nip!=null)
            {
                return nip.Value;
            }
            nip = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaNiefizyczna/NIP");
            return nip.Value;
        }
        public override DateTime? PobierzOkresOd()
        {
            XPathNavigator xpms = nav.SelectSingleNode("/Deklaracja/Naglowek/Miesiac");
            if (xpms == null)
                return null;
            XPathNavigator xpry = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
            if (xpry == null)
                return null;
            // The period begins on day 1 of the header month, and a Miesiac outside 1 to 12 makes
            // the DateTime constructor throw ArgumentOutOfRangeException.
            return new DateTime(xpry.ValueAsInt, xpms.ValueAsInt, 1);
        }
        public override DateTime? PobierzOkresDo()
        {
            XPathNavigator xpms = nav.SelectSingleNode("/Deklaracja/Naglowek/Miesiac");
            if (xpms == null)
                return null;
            XPathNavigator xpry = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
            if (xpry == null)
                return null;
            // The last day comes from DateTime.DaysInMonth, so Rok 2024 with Miesiac 2 gives 29
            // February 2024.
            return new DateTime(xpry.ValueAsInt, xpms.ValueAsInt, DateTime.DaysInMonth(xpry.ValueAsInt, xpms.ValueAsInt));
        }
    }
}
