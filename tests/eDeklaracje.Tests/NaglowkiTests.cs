/*
 * Checks how declaration headers are read: a list row fills in from its file's header,
 * IDeklaracjaFabryka picks the form class for each sample file in Dane or gives null for an
 * unknown form, and DeklaracjaBaseNS reads namespaced documents through the namespace manager
 * given to it. A private subclass builds such a document from an inline string.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Ralsavel.eDeklaracje.BO;
using Xunit;

namespace Ralsavel.eDeklaracje.Tests
{
    [Collection("Program")]
    public class NaglowkiTests
    {
        private readonly OknoProgramu program;

        public NaglowkiTests(OknoProgramu program)
        {
            this.program = program;
            program.Wyczysc();
        }

        /// <summary>
        /// Passes a sample file from Dane straight to the factory, without the window.
        /// </summary>
        private static INaglowekDeklaracji Naglowek(string dane)
        {
            return IDeklaracjaFabryka.PobierzINaglowek(Path.Combine(OknoProgramu.Dane, dane));
        }

        [Fact]
        public void J2_WierszListyDostajeDaneNaglowka()
        {
            File.Copy(Path.Combine(OknoProgramu.Dane, "PIT-11.xml"), Path.Combine(OknoProgramu.Katalog("Robocze").Sciezka, "PIT-11.xml"));
            Dokument dokument = program.CzekajNaListe("Robocze", 1)[0];
            // OkresDo is the signal the test waits on: the row's header fields are expected to
            // fill in after the row appears.
            OknoProgramu.Czekaj(() => program.W(() => dokument.OkresDo != null));

            Assert.Equal("PIT-11", dokument.Nazwa);
            Assert.Equal("Firma Sp. z o.o.", dokument.Platnik);
            Assert.Equal("1111111111", dokument.NipPlatnika);
            Assert.Equal("Kowalski Jan", dokument.Podatnik);
            Assert.Equal("2222222222", dokument.NipPodatnika);
            Assert.Equal(2008, dokument.Rok);
            Assert.Equal(new DateTime(2008, 1, 1), dokument.OkresOd);
            Assert.Equal(new DateTime(2008, 12, 31), dokument.OkresDo);
        }

        /// <summary>
        /// One row per sample: PIT-40 has no period, so both dates are null; monthly and quarterly
        /// VAT-UE and the correction VAT-UEK all map to VAT_UE, with VAT-UEK keeping its own code
        /// and korekta true.
        /// </summary>
        [Theory]
        [InlineData("PIT-11.xml", typeof(Pit11), "PIT-11", "Kowalski Jan", "2008-01-01", "2008-12-31", false)]
        [InlineData("PIT-11NS.xml", typeof(Pit11NS), "PIT-11", "Kowalski Jan", "2019-01-01", "2019-12-31", true)]
        [InlineData("PIT-40.xml", typeof(Pit40), "PIT-40", "Kowalski Jan", null, null, false)]
        [InlineData("VAT-7.xml", typeof(VAT_7), "VAT-7", "Lis Ewa", "2009-02-01", "2009-02-28", false)]
        [InlineData("VAT-7K.xml", typeof(VAT_7K), "VAT-7K", "Sklep SA", "2009-04-01", "2009-06-30", false)]
        [InlineData("VAT-UE.xml", typeof(VAT_UE), "VAT-UE", "Sklep SA", "2009-07-01", "2009-09-30", false)]
        [InlineData("VAT-UE-miesiac.xml", typeof(VAT_UE), "VAT-UE", "Sklep SA", "2009-11-01", "2009-11-30", false)]
        [InlineData("VAT-UEK.xml", typeof(VAT_UE), "VAT-UEK", "Sklep SA", "2009-07-01", "2009-09-30", true)]
        public void Fabryka_WybieraKlaseFormularza(string dane, Type klasa, string kod, string podatnik, string od, string @do, bool korekta)
        {
            INaglowekDeklaracji naglowek = Naglowek(dane);
            Assert.IsType(klasa, naglowek);
            Assert.Equal(kod, naglowek.PobierzNazwe());
            Assert.Equal(podatnik, naglowek.PobierzPodatnika());
            // A null string stands for an expected null DateTime?; the others are ISO dates parsed
            // with DateTime.Parse.
            Assert.Equal(od == null ? (DateTime?)null : DateTime.Parse(od), naglowek.PobierzOkresOd());
            Assert.Equal(@do == null ? (DateTime?)null : DateTime.Parse(@do), naglowek.PobierzOkresDo());
            Assert.Equal(korekta, naglowek.PobierzKorekta());
        }

        [Fact]
        public void Fabryka_InnyFormularzDajeNull()
        {
            Assert.Null(Naglowek("CIT-8.xml"));
            string plik = Path.Combine(Path.GetTempPath(), "CIT-8NS.xml");
            // Adds a default namespace by rewriting the literal root tag; this only takes effect
            // if the sample root is written exactly as "<Deklaracja>".
            File.WriteAllText(plik, File.ReadAllText(Path.Combine(OknoProgramu.Dane, "CIT-8.xml")).Replace("<Deklaracja>", "<Deklaracja xmlns=\"http://crd.gov.pl/wzor/cit8/\">"));
            // The namespaced form must also be unknown to the factory.
            Assert.Null(IDeklaracjaFabryka.PobierzINaglowek(plik));
        }

        [Fact]
        public void DeklaracjaNS_PodmiotyZPrefiksamiPrzestrzeni()
        {
            INaglowekDeklaracji naglowek = Naglowek("PIT-11NS.xml");
            Assert.Equal("Nowak Anna", naglowek.PobierzPlatnika());
            Assert.Equal("3333333333", naglowek.PobierzNipPlatnika());
            Assert.Equal("80010112345", naglowek.PobierzNipPodatnika());
            Assert.Equal(2019, naglowek.PobierzRok());
        }

        /// <summary>
        /// Builds a navigator from a string and binds the prefix "d" to "urn:d"; the public
        /// constructor parses the text and chains to the private one, because the base call needs
        /// the same navigator twice.
        /// </summary>
        private class Deklaracja : DeklaracjaBaseNS
        {
            public Deklaracja(string xml)
                : this(new XPathDocument(new StringReader(xml)).CreateNavigator())
            {
            }

            private Deklaracja(XPathNavigator nav)
                : base(nav, Menedzer(nav))
            {
            }

            private static XmlNamespaceManager Menedzer(XPathNavigator nav)
            {
                XmlNamespaceManager mgr = new XmlNamespaceManager(nav.NameTable);
                mgr.AddNamespace("d", "urn:d");
                return mgr;
            }
        }

        [Fact]
        public void DeklaracjaNS_OsobaNiefizycznaWTejSamejPrzestrzeniIKorekta()
        {
            // CelZlozenia 2 is expected to mean a correction; Podmiot1 holds a legal entity, so
            // the payer comes from OsobaNiefizyczna, and with no taxpayer and no year element the
            // test expects an empty string and null.
            Deklaracja deklaracja = new Deklaracja("<Deklaracja xmlns='urn:d'><Naglowek><KodFormularza>X</KodFormularza><CelZlozenia>2</CelZlozenia>"
                + "<OkresOd>2010-01-01</OkresOd><OkresDo>2010-03-31</OkresDo></Naglowek>"
                + "<Podmiot1><OsobaNiefizyczna><NIP>6666666666</NIP><PelnaNazwa>Spółka</PelnaNazwa></OsobaNiefizyczna></Podmiot1></Deklaracja>");
            Assert.Equal("X", deklaracja.PobierzNazwe());
            Assert.Equal("Spółka", deklaracja.PobierzPlatnika());
            Assert.Equal("6666666666", deklaracja.PobierzNipPlatnika());
            Assert.Equal(string.Empty, deklaracja.PobierzPodatnika());
            Assert.Null(deklaracja.PobierzRok());
            Assert.Equal(new DateTime(2010, 3, 31), deklaracja.PobierzOkresDo());
            Assert.True(deklaracja.PobierzKorekta());
        }
    }
}
