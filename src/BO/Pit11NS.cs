/*
 * Reads the taxpayer and the period from a declaration's XML for the header interface. Each method
 * builds an absolute XPath query and runs it on the navigator and namespace manager held by
 * DeklaracjaBaseNS. The prefix in prefixURI goes before the Deklaracja, Podmiot2, Naglowek and Rok
 * steps, and the prefix in prefixURI1 before the OsobaFizyczna steps. A step whose prefix is empty
 * is left unprefixed.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Ralsavel.eDeklaracje.BO
{
    public class Pit11NS : DeklaracjaBaseNS, INaglowekDeklaracji
    {
        public Pit11NS(XPathNavigator nav, XmlNamespaceManager mgr)
            : base(nav, mgr)
        {

        }

        /// <summary>
        /// With prefixes p and q the query is /p:Deklaracja/p:Podmiot2/q:OsobaFizyczna/q:Nazwisko.
        /// When it matches, the last step is swapped for ImiePierwsze, and the result is the
        /// surname, a space, then the first name. No surname gives an empty string.
        /// </summary>
        public override string PobierzPodatnika()
        {
            StringBuilder sb = new StringBuilder("/");
            if (!string.IsNullOrEmpty(prefixURI)) sb.Append(prefixURI + ":");
            sb.Append("Deklaracja/");
            if (!string.IsNullOrEmpty(prefixURI)) sb.Append(prefixURI + ":");
            sb.Append("Podmiot2/");
            if (!string.IsNullOrEmpty(prefixURI1)) sb.Append(prefixURI1 + ":");
            sb.Append("OsobaFizyczna/");
            if (!string.IsNullOrEmpty(prefixURI1)) sb.Append(prefixURI1 + ":");
            sb.Append("Nazwisko");
            XPathNavigator nNazwisko = nav.SelectSingleNode(sb.ToString(), mgr);
            if (nNazwisko != null)
            {
                sb.Replace("Nazwisko", "ImiePierwsze");
                XPathNavigator nImie = nav.SelectSingleNode(sb.ToString(), mgr);
                return nNazwisko.Value+" "+ nImie.Value;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Prefers PESEL, then NIP under the same OsobaFizyczna element, reusing the builder by
        /// swapping the last step. An empty string means neither was found.
        /// </summary>
        public override string PobierzNipPodatnika()
        {
            StringBuilder sb = new StringBuilder("/");
            if (!string.IsNullOrEmpty(prefixURI)) sb.Append(prefixURI + ":");
            sb.Append("Deklaracja/");
            if (!string.IsNullOrEmpty(prefixURI)) sb.Append(prefixURI + ":");
            sb.Append("Podmiot2/");
            if (!string.IsNullOrEmpty(prefixURI1)) sb.Append(prefixURI1 + ":");
            sb.Append("OsobaFizyczna/");
            if (!string.IsNullOrEmpty(prefixURI1)) sb.Append(prefixURI1 + ":");
            sb.Append("PESEL");
            XPathNavigator navx = nav.SelectSingleNode(sb.ToString(), mgr);
            if (navx != null)
                return navx.Value;
            else
            {
                sb.Replace("PESEL", "NIP");
                navx = nav.SelectSingleNode(sb.ToString(), mgr);
                if (navx != null)
                    return navx.Value;
                else
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// The period comes from the Naglowek/Rok year alone: a Rok of N gives 1 January N here and
        /// 31 December N in PobierzOkresDo. A missing Rok gives null, and ValueAsInt throws if the
        /// text is not an integer.
        /// </summary>
        public override DateTime? PobierzOkresOd()
        {
            StringBuilder sb = new StringBuilder("/");
            if (!string.IsNullOrEmpty(prefixURI)) sb.Append(prefixURI + ":");
            sb.Append("Deklaracja/");
            if (!string.IsNullOrEmpty(prefixURI)) sb.Append(prefixURI + ":");
            sb.Append("Naglowek/");
            if (!string.IsNullOrEmpty(prefixURI)) sb.Append(prefixURI + ":");
            sb.Append("Rok");
            XPathNavigator navx = nav.SelectSingleNode(sb.ToString(), mgr);
            if (navx == null)
                return null;
            else
                return new DateTime(navx.ValueAsInt, 1, 1);
        }
        public override DateTime? PobierzOkresDo()
        {
            StringBuilder sb = new StringBuilder("/");
            if (!string.IsNullOrEmpty(prefixURI)) sb.Append(prefixURI + ":");
            sb.Append("Deklaracja/");
            if (!string.IsNullOrEmpty(prefixURI)) sb.Append(prefixURI + ":");
            sb.Append("Naglowek/");
            if (!string.IsNullOrEmpty(prefixURI)) sb.Append(prefixURI + ":");
            sb.Append("Rok");
            XPathNavigator navx = nav.SelectSingleNode(sb.ToString(), mgr);
            if (navx == null)
                return null;
            else
                return new DateTime(navx.ValueAsInt, 12, 31);
        }
    }
}
