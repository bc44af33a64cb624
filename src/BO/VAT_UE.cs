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
            XPathNavigator nav_n = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
            if (nav_n != null)
            {
                XPathNavigator nav_o = nav.SelectSingleNode("/Deklaracja/Naglowek/Kwartal");
                XPathNavigator nav_a = nav.SelectSingleNode("/Deklaracja/Naglowek/Miesiac");
                if (nav_o == null && nav_a == null)
                    return null;
                else if (nav_o == null)
                    return new DateTime(nav_n.ValueAsInt, nav_a.ValueAsInt, 1);
                else
                    return DateUtils.GetStartOfQuarter(nav_n.ValueAsInt, nav_o.ValueAsInt);
            }
            return null;
        }

        public override DateTime? PobierzOkresDo()
        {
            XPathNavigator nav_n = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
            if (nav_n != null)
            {
                XPathNavigator nav_o = nav.SelectSingleNode("/Deklaracja/Naglowek/Kwartal");
                XPathNavigator nav_a = nav.SelectSingleNode("/Deklaracja/Naglowek/Miesiac");
                if (nav_o == null && nav_a == null)
                    return null;
                else if (nav_o == null)
                    return new DateTime(nav_n.ValueAsInt, nav_a.ValueAsInt, DateTime.DaysInMonth(nav_n.ValueAsInt, nav_a.ValueAsInt));
                else
                    return DateUtils.GetEndOfQuarter(nav_n.ValueAsInt, nav_o.ValueAsInt);
            }
            return null;
        }

        public override bool PobierzKorekta()
        {
            XPathNavigator nav_n = nav.SelectSingleNode("/Deklaracja/Naglowek/KodFormularza");
            if (nav_n == null)
                return false;

            if (nav_n.Value == "VAT-UEK")
                return true;

            string opis = string.Empty;
            XPathNavigator rodzaj = nav.SelectSingleNode("/Deklaracja/Naglowek/CelZlozenia");
            if (rodzaj != null)
                opis = rodzaj.Value;

            return opis.Equals("2");            
        }
    }
}
