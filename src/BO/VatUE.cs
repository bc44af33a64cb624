/*
 * Reads the taxpayer's name, tax number, quarterly reporting period and correction flag from a
 * declaration XML document using absolute XPath queries on the stored navigator. Name and tax
 * number are sought under OsobaFizyczna first and then under OsobaNiefizyczna. The period is built
 * from the header's Rok and Kwartal, passed to DateUtils year first. The methods share only the
 * navigator, so they can be called in any order.
 */
using System;
using System.Xml.XPath;

namespace Ralsavel.eDeklaracje.BO
{
    public class VatUE : DeklaracjaBase, INaglowekDeklaracji
    {
        public VatUE(XPathNavigator nav)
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
            // If either Kwartal or Rok is missing, the result is null rather than a date. Both
            // values are parsed as integers.
            XPathNavigator xpkw = nav.SelectSingleNode("/Deklaracja/Naglowek/Kwartal");
            if (xpkw == null)
                return null;
            XPathNavigator xpry = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
            if (xpry == null)
                return null;
            return DateUtils.GetStartOfQuarter(xpry.ValueAsInt, xpkw.ValueAsInt);
        }
        public override DateTime? PobierzOkresDo()
        {
            XPathNavigator xpkw = nav.SelectSingleNode("/Deklaracja/Naglowek/Kwartal");
            if (xpkw == null)
                return null;
            XPathNavigator xpry = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
            if (xpry == null)
                return null;
            return DateUtils.GetEndOfQuarter(xpry.ValueAsInt, xpkw.ValueAsInt);
        }
        public override bool PobierzKorekta()
        {
            XPathNavigator xpnode = nav.SelectSingleNode("/Deklaracja/Naglowek/KodFormularza");
            // Without a KodFormularza node the declaration is not treated as a correction, even if
            // CelZlozenia is 2.
            if (xpnode == null)
                return false;
            // The form code VAT-UEK marks a correction by itself, and CelZlozenia is then never
            // read.
            if (xpnode.Value == "VAT-UEK")
                return true;
            // Starting from an empty string makes a missing CelZlozenia compare unequal to "2", so
            // the result is false.
            string cel = string.Empty;
            XPathNavigator xpcel = nav.SelectSingleNode("/Deklaracja/Naglowek/CelZlozenia");
            if (xpcel != null)
                cel = xpcel.Value;
            return cel.Equals("2");
        }
    }
}
