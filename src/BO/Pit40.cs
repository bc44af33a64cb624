/*
 * Reads the names and tax identifiers of two parties from a declaration XML document held in an
 * XPathNavigator. PobierzPlatnika and PobierzNipPlatnika read under Podmiot1, and PobierzPodatnika
 * and PobierzNipPodatnika read under Podmiot2. Each getter first tries the OsobaFizyczna branch
 * and falls back to OsobaNiefizyczna when that first node is absent. All paths are absolute, so
 * the navigator's current position does not matter.
 */
using System.Xml.XPath;

using Ralsavel.eDeklaracje;
using Ralsavel.eDeklaracje.XMLValidate;

namespace Ralsavel.eDeklaracje.BO
{
    public class Pit40 : DeklaracjaBase,INaglowekDeklaracji
    {
        /// <summary>
        /// Stores the navigator in the nav field inherited from DeklaracjaBase, which every getter
        /// queries.
        /// </summary>
        public Pit40(XPathNavigator nav)
        {
            this.nav = nav;
        }

        public override string PobierzPlatnika()
        {
            XPathNavigator tmpNav = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/Nazwisko");
            // A present Nazwisko node selects the person branch, and the result is the surname,
            // one space, then ImiePierwsze, in that order.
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

        public override string PobierzNipPlatnika()
        {
            // NIP is taken from whichever branch exists, and OsobaFizyczna is checked first.
            XPathNavigator tmpNav = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/NIP");
            if (tmpNav != null)
                return tmpNav.Value;
            else
            {
                tmpNav = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaNiefizyczna/NIP");
                return tmpNav.Value;
            }
        }

        public override string PobierzPodatnika()
        {
            XPathNavigator tmpNav = nav.SelectSingleNode("/Deklaracja/Podmiot2/OsobaFizyczna/Nazwisko");
            if (tmpNav != null)
            {
                XPathNavigator tmpNav2 = nav.SelectSingleNode("/Deklaracja/Podmiot2/OsobaFizyczna/ImiePierwsze");
                return tmpNav.Value + " " + tmpNav2.Value;
            }
            else
            {
                tmpNav = nav.SelectSingleNode("/Deklaracja/Podmiot2/OsobaNiefizyczna/PelnaNazwa");
                return tmpNav.Value;
            }
        }

        public override string PobierzNipPodatnika()
        {
            XPathNavigator tmpNav = nav.SelectSingleNode("/Deklaracja/Podmiot2/OsobaFizyczna/NIP");
            if (tmpNav != null)
                return tmpNav.Value;
            else
            {
                tmpNav = nav.SelectSingleNode("/Deklaracja/Podmiot2/OsobaNiefizyczna/NIP");
                return tmpNav.Value;
            }
        }
    }

    
}
