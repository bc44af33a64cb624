/*
 * Opens a declaration file, inspects the root element's namespace and the form code, and returns
 * the matching header reader, or null for any other form. A file with no namespace is dispatched
 * by exact code to the plain readers. A namespaced file gets a namespace manager built from the
 * root's declarations and is read only when its code is PIT-11.
 */
using System.Xml;
using System.Xml.XPath;

namespace Ralsavel.eDeklaracje.BO
{
    /// <summary>
    /// Wybiera klasę czytającą nagłówek deklaracji według przestrzeni nazw i kodu formularza.
    /// </summary>
    internal static class IDeklaracjaFabryka
    {
        /// <summary>
        /// Zwraca nagłówek deklaracji z pliku albo null dla formularza, którego program nie czyta.
        /// </summary>
        internal static INaglowekDeklaracji PobierzINaglowek(string plik)
        {
            XPathNavigator nav = new XPathDocument(plik).CreateNavigator();
            XPathNavigator korzen = nav.Clone();
            // nav stands at the document root, so this moves korzen onto the root element.
            korzen.MoveToChild(XPathNodeType.Element);
            if (string.IsNullOrEmpty(korzen.NamespaceURI))
            {
                XPathNavigator kod = nav.SelectSingleNode("/Deklaracja/Naglowek/KodFormularza");
                // A missing KodFormularza switches on null and lands in default, returning null.
                // VAT-UE and VAT-UEK share one reader.
                switch (kod == null ? null : kod.Value)
                {
                    case "PIT-11": return new Pit11(nav);
                    case "PIT-40": return new Pit40(nav);
                    case "VAT-7": return new VAT_7(nav);
                    case "VAT-7K": return new VAT_7K(nav);
                    case "VAT-UE":
                    case "VAT-UEK": return new VAT_UE(nav);
                    default: return null;
                }
            }

            XmlNamespaceManager mgr = new XmlNamespaceManager(nav.NameTable);
            foreach (var ns in korzen.GetNamespacesInScope(XmlNamespaceScope.Local))
                mgr.AddNamespace(string.IsNullOrEmpty(ns.Key) ? "d" : ns.Key, ns.Value);
            // local-name() finds the form code whatever prefixes the file uses.
            XPathNavigator kodNS = nav.SelectSingleNode("/*[local-name()='Deklaracja']/*[local-name()='Naglowek']/*[local-name()='KodFormularza']");
            if (kodNS != null && kodNS.Value == "PIT-11")
                return new Pit11NS(nav, mgr);
            return null;
        }
    }
}
