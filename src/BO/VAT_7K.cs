/*
 * Reads the taxpayer's name, their NIP and the quarterly period from a declaration XML, through
 * the navigator kept in the inherited nav field. Name and NIP come from the OsobaFizyczna node
 * when it exists, and otherwise from OsobaNiefizyczna. The period bounds need both Kwartal and
 * Rok.
 */
using System;
using System.Xml.XPath;

namespace Ralsavel.eDeklaracje.BO
{
    public class VAT_7K : DeklaracjaBase, INaglowekDeklaracji
    {
        /// <summary>
        /// Every query uses an absolute path, so the result does not depend on where the navigator
        /// is positioned.
        /// </summary>
        public VAT_7K(XPathNavigator nav)
        { this.nav = nav; }

        public override string PobierzPodatnika()
        {
            XPathNavigator nav_n =nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/Nazwisko");
            if (nav_n != null)
            {
                XPathNavigator nav_i = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/ImiePierwsze");
                // The name is the surname, then one space, then the first name.
                return nav_n.Value + " " + nav_i.Value;
            }
            else
            {
                // Reached only when there is no natural-person surname, so the entity's full name
                // is used instead.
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
            // Kwartal is checked before Rok, so a document with a year but no quarter has no
            // period.
            XPathNavigator kwartal = nav.SelectSingleNode("/Deklaracja/Naglowek/Kwartal");
            if (kwartal != null)
            {
                XPathNavigator rok= nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
                if (rok == null)
                    return null;
                else
                    return DateUtils.GetStartOfQuarter(rok.ValueAsInt, kwartal.ValueAsInt);
            }
            return null;
        }

        /// <summary>
        /// Same checks as PobierzOkresOd, but it passes the year and quarter to GetEndOfQuarter.
        /// </summary>
        public override DateTime? PobierzOkresDo()
        {
            XPathNavigator kwartal = nav.SelectSingleNode("/Deklaracja/Naglowek/Kwartal");
            if (kwartal != null)
            {
                XPathNavigator rok = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
                if (rok == null)
                    return null;
                else
                    return DateUtils.GetEndOfQuarter(rok.ValueAsInt, kwartal.ValueAsInt);
            }
            return null;
        }
    }
}
