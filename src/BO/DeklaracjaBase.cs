/*
 * Reads the header fields of a declaration XML document through an XPathNavigator, in the order
 * name, year, parties, period and correction flag. DeklaracjaBase answers the INaglowekDeklaracji
 * queries from the /Deklaracja/Naglowek elements and leaves payer and taxpayer empty. Pit11 adds
 * the parties from Podmiot1 and Podmiot2 and switches how year and period are read on the form
 * variant. A subclass must assign nav before any query runs, as the Pit11 constructor does. Every
 * query reads the XML afresh on each call, and nothing is cached.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;


namespace Ralsavel.eDeklaracje.BO
{
    /// <summary>
    /// Default header reader: a missing element gives an empty string or null, while present but
    /// malformed values make int.Parse or DateTime.Parse throw.
    /// </summary>
    public abstract class DeklaracjaBase : INaglowekDeklaracji
    {
        /// <summary>
        /// Navigator over the whole declaration; all XPath expressions are absolute, so its current
        /// position does not matter.
        /// </summary>
        protected XPathNavigator nav;
        #region INaglowekDeklaracji Members

        /// <summary>
        /// Returns the KodFormularza text, or an empty string when the element is absent.
        /// </summary>
        public virtual string PobierzNazwe()
        {
            string c = string.Empty;

            XPathNavigator kodFormularza = nav.SelectSingleNode("/Deklaracja/Naglowek/KodFormularza");
            if (kodFormularza != null)
                c = kodFormularza.Value;
            return c;
        }

        /// <summary>
        /// Null when Rok is absent; a non-numeric Rok makes int.Parse throw FormatException.
        /// </summary>
        public virtual int? PobierzRok()
        {
            XPathNavigator rok = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
            if (rok != null)
            {
                return int.Parse(rok.Value);
            }
            return null;

        }

        /// <summary>
        /// The base class has no party data, so the payer, taxpayer and NIP queries all return
        /// empty strings unless overridden.
        /// </summary>
        public virtual string PobierzPlatnika()
        {
            return string.Empty;
        }

        public virtual string PobierzNipPlatnika()
        {
            return string.Empty;
        }

        public virtual string PobierzPodatnika()
        {
            return string.Empty;
        }

        public virtual string PobierzNipPodatnika()
        {
            return string.Empty;
        }

        /// <summary>
        /// DateTime.Parse uses the current culture, so the period dates are read according to the
        /// machine's regional settings.
        /// </summary>
        public virtual DateTime? PobierzOkresOd()
        {
            XPathNavigator okresOd = nav.SelectSingleNode("/Deklaracja/Naglowek/OkresOd");
            if (okresOd != null)
            {
                return DateTime.Parse(okresOd.Value);
            }
            return null;
        }

        public virtual DateTime? PobierzOkresDo()
        {
            XPathNavigator okresDo = nav.SelectSingleNode("/Deklaracja/Naglowek/OkresDo");

            if (okresDo != null)
            {
                return DateTime.Parse(okresDo.Value);
            }
            return null;
        }

        /// <summary>
        /// Correction only when CelZlozenia is exactly "2"; a missing element leaves c empty and
        /// gives false.
        /// </summary>
        public virtual bool PobierzKorekta()
        {
            string  c = string.Empty;
            XPathNavigator celZlozenia = nav.SelectSingleNode("/Deklaracja/Naglowek/CelZlozenia");
            if (celZlozenia != null)
                c = celZlozenia.Value;
           return c.Equals("2");
        } 

        #endregion
    }

    /// <summary>
    /// PIT-11 reader: Podmiot1 is the payer and Podmiot2 the taxpayer, each either a natural person
    /// or a legal entity.
    /// </summary>
    public class Pit11 : DeklaracjaBase, INaglowekDeklaracji
    {
        public Pit11(XPathNavigator nav)
        {
            this.nav = nav;
        }

        #region INaglowekDeklaracji Members

        /// <summary>
        /// A natural person is returned as surname, space, first name, e.g. "Kowalski Jan"; without
        /// OsobaFizyczna/Nazwisko the OsobaNiefizyczna full name is used instead.
        /// </summary>
        public override string PobierzPlatnika()
        {
            XPathNavigator nazwisko = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/Nazwisko");
            if (nazwisko != null)
            {
                XPathNavigator imie = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/ImiePierwsze");
                return nazwisko.Value + " " + imie.Value;
            }
            else
            {
                nazwisko = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaNiefizyczna/PelnaNazwa");
                return nazwisko.Value;
            }
        }

        /// <summary>
        /// The NIP is taken from the natural-person branch first, then from the legal-entity
        /// branch.
        /// </summary>
        public override string PobierzNipPlatnika()
        {
            XPathNavigator nip = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaFizyczna/NIP");
            if (nip != null)
                return nip.Value;
            else
            {
                nip = nav.SelectSingleNode("/Deklaracja/Podmiot1/OsobaNiefizyczna/NIP");
                return nip.Value;
            }
        }

        public override string PobierzPodatnika()
        {
            XPathNavigator nazwisko = nav.SelectSingleNode("/Deklaracja/Podmiot2/OsobaFizyczna/Nazwisko");
            if (nazwisko != null)
            {
                XPathNavigator imie = nav.SelectSingleNode("/Deklaracja/Podmiot2/OsobaFizyczna/ImiePierwsze");
                return nazwisko.Value + " " + imie.Value;
            }
            else
            {
                nazwisko = nav.SelectSingleNode("/Deklaracja/Podmiot2/OsobaNiefizyczna/PelnaNazwa");
                return nazwisko.Value;
            }
        }

        public override string PobierzNipPodatnika()
        {
            XPathNavigator nip = nav.SelectSingleNode("/Deklaracja/Podmiot2/OsobaFizyczna/NIP");
            if (nip != null)
                return nip.Value;
            else
            {
                nip = nav.SelectSingleNode("/Deklaracja/Podmiot2/OsobaNiefizyczna/NIP");
                return nip.Value;
            }
        }

        /// <summary>
        /// Expects WariantFormularza to hold an integer. Below 18 the year comes from the OkresOd
        /// date (OkresOd 2016-01-01 gives 2016); from variant 18 up it comes from Rok. A missing
        /// source element gives null.
        /// </summary>
        public override int? PobierzRok()
        {
            XPathNavigator WariantFormularza = nav.SelectSingleNode("/Deklaracja/Naglowek/WariantFormularza");
            XPathNavigator rok;
            if (WariantFormularza.ValueAsInt < 18)
            {
                rok = nav.SelectSingleNode("/Deklaracja/Naglowek/OkresOd");
                if (rok != null)
                {
                    return DateTime.Parse(rok.Value).Year;
                }
            }
            else
            {
                rok = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
                if (rok != null)
                {
                    return int.Parse(rok.Value);
                }
            }
            return null;

        }
        /// <summary>
        /// From variant 18 up only Rok exists, so the period start is built as January 1 of that
        /// year; Rok 2019 gives 2019-01-01.
        /// </summary>
        public override DateTime? PobierzOkresOd()
        {
            XPathNavigator WariantFormularza = nav.SelectSingleNode("/Deklaracja/Naglowek/WariantFormularza");
            XPathNavigator okresOd;
            if (WariantFormularza.ValueAsInt < 18)
            {
                okresOd = nav.SelectSingleNode("/Deklaracja/Naglowek/OkresOd");
                if (okresOd != null)
                {
                    return DateTime.Parse(okresOd.Value);
                }
            }
            else
            {
                okresOd = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
                if (okresOd != null)
                {
                    return new DateTime(okresOd.ValueAsInt, 1, 1);
                }
            }
            return null;
        }

        /// <summary>
        /// Same split as the start date; Rok 2019 gives an end of 2019-12-31, while older variants
        /// parse OkresDo.
        /// </summary>
        public override DateTime? PobierzOkresDo()
        {
            XPathNavigator WariantFormularza = nav.SelectSingleNode("/Deklaracja/Naglowek/WariantFormularza");
            XPathNavigator okresDo;
            if (WariantFormularza.ValueAsInt < 18)
            {
                okresDo = nav.SelectSingleNode("/Deklaracja/Naglowek/OkresDo");

                if (okresDo != null)
                {
                    return DateTime.Parse(okresDo.Value);
                }
            }
            else
            {
                okresDo = nav.SelectSingleNode("/Deklaracja/Naglowek/Rok");
                if (okresDo != null)
                {
                    return new DateTime(okresDo.ValueAsInt, 12, 31);
                }
            }
            return null;
        }

        #endregion
  }
}
