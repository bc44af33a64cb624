/*
 * Reads the taxpayer, the period and a correction flag from a declaration XML, where the period
 * can be given as a quarter or as a month. Name and NIP use the same natural and non-natural
 * person fallback as VAT_7K. Every period needs Rok, and Kwartal takes precedence over Miesiac
 * when both are present.
 */
using System;
using System.Xml.XPath;

namespace Ralsavel.eDeklaracje.BO
{
    public class VAT_UE :DeklaracjaBase, INaglowekDeklaracji
    {
        public VAT_UE(XPathNavigator nav)
        { this.nav = nav; }

        public override string PobierzPodatnika()
        {
            XPathNavigator nav_n =nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/Nazwisko");
            if (nav_n != null)
            {
                XPathNavigator nav_i = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/ImiePierwsze");
                return nav_n.Value + " " + nav_i.Value;
            }
            else
            {
                nav_n = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaNiefizyczna/PelnaNazwa");
                return nav_n.Value;
            }
        }

        public override string PobierzNipPodatnika()
        {
            XPathNavigator nav_n = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/NIP");
            if (nav_n != null)
                return nav_n.Value;
            else
            {
                nav_n = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaNiefizyczna/NIP");
                return nav_n.Value;
            }
        }

        public override DateTime? PobierzOkresOd()
        {
            // Unlike VAT_7K, the year is checked first, and with no Rok there is no period at all.
            XPathNavigator rok = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
            if (rok != null)
            {
                XPathNavigator kwartal = nav.SelectSingleNode("/Deklaracja/Naglowek/Kwartal");
                XPathNavigator miesiac = nav.SelectSingleNode("/Deklaracja/Naglowek/Miesiac");
                // If neither field is present, the result is null. A month alone gives its first
                // day. When Kwartal exists, the quarter is used, even if Miesiac is present too.
                if (kwartal == null && miesiac == null)
                    return null;
                else if (kwartal == null)
                    return new DateTime(rok.ValueAsInt, miesiac.ValueAsInt, 1);
                else
                    return DateUtils.GetStartOfQuarter(rok.ValueAsInt, kwartal.ValueAsInt);
            }
            return null;
        }

        public override DateTime? PobierzOkresDo()
        {
            XPathNavigator rok = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
            if (rok != null)
            {
                XPathNavigator kwartal = nav.SelectSingleNode("/Deklaracja/Naglowek/Kwartal");
                XPathNavigator miesiac = nav.SelectSingleNode("/Deklaracja/Naglowek/Miesiac");
                if (kwartal == null && miesiac == null)
                    return null;
                else if (kwartal == null)
                    return new DateTime(rok.ValueAsInt, miesiac.ValueAsInt, DateTime.DaysInMonth(rok.ValueAsInt, miesiac.ValueAsInt));
                else
                    return DateUtils.GetEndOfQuarter(rok.ValueAsInt, kwartal.ValueAsInt);
            }
            return null;
        }

        /// <summary>
        /// A missing KodFormularza means no correction. The code VAT-UEK always counts as a
        /// correction. Otherwise the CelZlozenia value decides.
        /// </summary>
        public override bool PobierzKorekta()
        {
            XPathNavigator kodFormularza = nav.SelectSingleNode("/Deklaracja/Naglowek/KodFormularza");
            if (kodFormularza == null)
                return false;

            if (kodFormularza.Value == "VAT-UEK")
                return true;

            // Starting from an empty string makes a missing CelZlozenia give false.
            string opis = string.Empty;
            XPathNavigator rodzaj = nav.SelectSingleNode("/Deklaracja/Naglowek/CelZlozenia");
            if (rodzaj != null)
                opis = rodzaj.Value;

            // This is an exact ordinal match, so a value such as "02" or " 2" is not treated as a
            // correction.
            return opis.Equals("2");            
        }
    }
}
