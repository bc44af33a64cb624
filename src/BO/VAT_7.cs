/*
 * Reads the taxpayer and the reporting period from a declaration XML document through an
 * XPathNavigator. Unlike Pit40, this class reads the taxpayer from Podmiot1, with the same
 * OsobaFizyczna-then-OsobaNiefizyczna fallback. The period getters combine Naglowek/Rok and
 * Naglowek/Miesiac into the first and last day of that month.
 */
using System;
using System.Xml.XPath;

using Ralsavel.eDeklaracje;
using Ralsavel.eDeklaracje.XMLValidate;

namespace Ralsavel.eDeklaracje.BO
{
    public class VAT_7 : DeklaracjaBase, INaglowekDeklaracji
    {
        public VAT_7(XPathNavigator nav)
        {
            this.nav = nav;
        }

        public override string  PobierzPodatnika()
        {
            XPathNavigator tmpNav = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/Nazwisko");
            // Surname and first name are joined by one space, surname first.
            if (tmpNav != null)
            {
                XPathNavigator tmpNav2 = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/ImiePierwsze");
                return tmpNav.Value + " " + tmpNav2.Value;
            }
            else
            {
                tmpNav = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaNiefizyczna/PelnaNazwa");
                return tmpNav.Value;
            }
        }

        public override string PobierzNipPodatnika()
        {
            XPathNavigator tmpNav = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/NIP");
            if (tmpNav != null)
                return tmpNav.Value;
            else
            {
                tmpNav = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaNiefizyczna/NIP");
                return tmpNav.Value;
            }
        }

        public override DateTime? PobierzOkresOd()
        {
            // Returns null when either Miesiac or Rok is missing. ValueAsInt throws if a value is
            // not an integer, and the DateTime constructor throws for a month outside 1 to 12.
            XPathNavigator tmpNav = nav.SelectSingleNode("/Deklaracja/Naglowek/Miesiac");
            if (tmpNav == null)
                return null;
            XPathNavigator tmpNav2 = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
            if (tmpNav2 == null)
                return null;

            return new DateTime(tmpNav2.ValueAsInt, tmpNav.ValueAsInt, 1);
        }

        public override DateTime? PobierzOkresDo()
        {
            XPathNavigator tmpNav = nav.SelectSingleNode("/Deklaracja/Naglowek/Miesiac");
            if (tmpNav == null)
                return null;
            XPathNavigator tmpNav2 = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
            if (tmpNav2 == null)
                return null;
            
            // The end day comes from DaysInMonth, so month 4 ends on day 30, and month 2 ends on
            // day 29 in a leap year and on day 28 otherwise.
            return new DateTime(tmpNav2.ValueAsInt, tmpNav.ValueAsInt, DateTime.DaysInMonth(tmpNav2.ValueAsInt, tmpNav.ValueAsInt));
        }
    }
}
