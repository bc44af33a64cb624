/*
 * Reads header fields from a declaration XML whose elements sit in namespaces, using XPath paths
 * built with prefixes that the namespace manager knows. The constructor finds the prefix for the
 * root element's namespace and the prefix for the first OsobaFizyczna or OsobaNiefizyczna element.
 * WezelNaglowka and WezelOsoby join those prefixes into absolute paths under Deklaracja. Each
 * getter queries one path and returns an empty string, null or false when the node is absent. The
 * getters are virtual, so a derived class can read other places.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace Ralsavel.eDeklaracje.BO
{
    /// <summary>
    /// Nagłówek deklaracji w przestrzeni nazw: ścieżki jak w DeklaracjaBase, z prefiksem przestrzeni
    /// deklaracji (prefixURI) i prefiksem przestrzeni elementów OsobaFizyczna (prefixURI1).
    /// </summary>
    public abstract class DeklaracjaBaseNS : INaglowekDeklaracji
    {
        protected XPathNavigator nav;
        protected XmlNamespaceManager mgr;
        protected string prefixURI;
        protected string prefixURI1;

        /// <summary>
        /// The manager must already map the document's namespaces. LookupPrefix gives null for a
        /// URI it doesn't know, and Prefiks then treats that as no prefix.
        /// </summary>
        protected DeklaracjaBaseNS(XPathNavigator nav, XmlNamespaceManager mgr)
        {
            this.nav = nav;
            this.mgr = mgr;
            XPathNavigator korzen = nav.Clone();
            korzen.MoveToRoot();
            korzen.MoveToChild(XPathNodeType.Element);
            prefixURI = mgr.LookupPrefix(korzen.NamespaceURI);
            // The leading "//" searches the whole document, and local-name() ignores the
            // namespace, so the element is found whatever its prefix. If there is no such element,
            // the person prefix falls back to the root's prefix.
            XPathNavigator osoba = nav.SelectSingleNode("//*[local-name()='OsobaFizyczna' or local-name()='OsobaNiefizyczna']");
            prefixURI1 = osoba == null ? prefixURI : mgr.LookupPrefix(osoba.NamespaceURI);
        }

        private static string Prefiks(string prefix)
        {
            // For example, "d" gives "d:", while null or "" gives "", so the path steps then match
            // unprefixed names.
            return string.IsNullOrEmpty(prefix) ? string.Empty : prefix + ":";
        }

        protected XPathNavigator WezelNaglowka(string nazwa)
        {
            // With prefixURI "d" and nazwa "Rok", this yields "/d:Deklaracja/d:Naglowek/d:Rok".
            return nav.SelectSingleNode("/" + Prefiks(prefixURI) + "Deklaracja/" + Prefiks(prefixURI) + "Naglowek/"
                + Prefiks(prefixURI) + nazwa, mgr);
        }

        protected XPathNavigator WezelOsoby(string podmiot, string osoba, string nazwa)
        {
            // The first two steps use the declaration prefix and the last two use the person
            // prefix, because the person elements may live in another namespace. With prefixes "d"
            // and "e" this gives "/d:Deklaracja/d:Podmiot1/e:OsobaFizyczna/e:NIP".
            return nav.SelectSingleNode("/" + Prefiks(prefixURI) + "Deklaracja/" + Prefiks(prefixURI) + podmiot + "/"
                + Prefiks(prefixURI1) + osoba + "/" + Prefiks(prefixURI1) + nazwa, mgr);
        }

        #region INaglowekDeklaracji Members

        public virtual string PobierzNazwe()
        {
            XPathNavigator kodFormularza = WezelNaglowka("KodFormularza");
            return kodFormularza == null ? string.Empty : kodFormularza.Value;
        }

        public virtual int? PobierzRok()
        {
            XPathNavigator rok = WezelNaglowka("Rok");
            if (rok == null) return null;
            // Only a missing node gives null; text that is not an integer makes int.Parse throw
            // FormatException.
            return int.Parse(rok.Value);
        }

        public virtual string PobierzPlatnika()
        {
            XPathNavigator nazwisko = WezelOsoby("Podmiot1", "OsobaFizyczna", "Nazwisko");
            // A natural person is shown as surname, a space and first name. ImiePierwsze is read
            // directly once Nazwisko exists.
            if (nazwisko != null)
                return nazwisko.Value + " " + WezelOsoby("Podmiot1", "OsobaFizyczna", "ImiePierwsze").Value;
            XPathNavigator pelnaNazwa = WezelOsoby("Podmiot1", "OsobaNiefizyczna", "PelnaNazwa");
            return pelnaNazwa == null ? string.Empty : pelnaNazwa.Value;
        }

        public virtual string PobierzNipPlatnika()
        {
            // The natural-person NIP is tried first and the non-natural one second, through ??.
            XPathNavigator nip = WezelOsoby("Podmiot1", "OsobaFizyczna", "NIP") ?? WezelOsoby("Podmiot1", "OsobaNiefizyczna", "NIP");
            return nip == null ? string.Empty : nip.Value;
        }

        public virtual string PobierzPodatnika()
        {
            // This is empty here; because the method is virtual, a derived class can supply it.
            return string.Empty;
        }

        public virtual string PobierzNipPodatnika()
        {
            return string.Empty;
        }

        public virtual DateTime? PobierzOkresOd()
        {
            XPathNavigator okresOd = WezelNaglowka("OkresOd");
            if (okresOd == null) return null;
            // DateTime.Parse uses the current culture, and text that cannot be parsed throws.
            return DateTime.Parse(okresOd.Value);
        }

        public virtual DateTime? PobierzOkresDo()
        {
            XPathNavigator okresDo = WezelNaglowka("OkresDo");
            if (okresDo == null) return null;
            return DateTime.Parse(okresDo.Value);
        }

        public virtual bool PobierzKorekta()
        {
            XPathNavigator celZlozenia = WezelNaglowka("CelZlozenia");
            // The text is compared exactly, so only "2" marks a correction; any other value, or a
            // missing node, gives false.
            return celZlozenia != null && celZlozenia.Value.Equals("2");
        }

        #endregion
    }
}
