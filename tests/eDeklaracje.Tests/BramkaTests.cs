/*
 * Drives the gateway actions end to end through the shared OknoProgramu fixture: each test drops
 * declaration files into a folder, presses a folder action and checks what ends up in Wysłane.
 * xUnit builds a new instance for every test, so the constructor's Wyczysc empties every folder
 * while the fixture's window and gateway server stay up between tests. Wyslany is the common
 * check: the outbox is empty, exactly one sent file is named after the original plus a 32-digit
 * hex reference number, and a confirmation under that number exists in the UPO subfolder.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Ralsavel.eDeklaracje.BO;
using Xunit;

namespace Ralsavel.eDeklaracje.Tests
{
    [Collection("Program")]
    public class BramkaTests
    {
        private readonly OknoProgramu program;
        private readonly string wyslane;
        private readonly string skrzynka;

        public BramkaTests(OknoProgramu program)
        {
            this.program = program;
            program.Wyczysc();
            wyslane = OknoProgramu.Katalog("Wysłane").Sciezka;
            skrzynka = OknoProgramu.Katalog("Skrzynka nadawcza").Sciezka;
        }

        /// <summary>Sprawdza, że plik trafił do Wysłanych z numerem referencyjnym i potwierdzeniem; zwraca numer.</summary>
        private string Wyslany(string nazwa)
        {
            Assert.Empty(Directory.GetFiles(skrzynka));
            // Single throws on zero or several matches, so a duplicate send of the same name also
            // fails the test.
            string plik = Directory.GetFiles(wyslane, nazwa + ".*.xml").Single();
            // The pattern is anchored at the end, so the folder part is ignored; for "a.<32
            // hex>.xml", group 1 is the 32 hex characters.
            string refId = Regex.Match(plik, "\\.([0-9a-f]{32})\\.xml$").Groups[1].Value;
            Assert.True(File.Exists(Path.Combine(wyslane, "UPO", refId + ".xml")));
            return refId;
        }

        [Fact]
        public void J8_PodpiszIWyslijZaznaczone()
        {
            // Deklaracja rewrites the schema reference to an absolute path, so validation finds
            // the xsd whatever the working directory is.
            File.WriteAllText(Path.Combine(OknoProgramu.Katalog("Do podpisania").Sciezka, "a.xml"), OknoProgramu.Deklaracja("PIT-11.xml"));
            // The row has to be on the list before Zaznacz, whose Single would otherwise throw.
            program.CzekajNaListe("Do podpisania", 1);
            program.Zaznacz("Do podpisania", "a.xml");

            program.Uruchom("Do podpisania", "Podpisz i wyślij zaznaczone pliki");

            Wyslany("a");
        }

        [Fact]
        public void J9_WyslijZaznaczonePodpisane()
        {
            File.WriteAllText(Path.Combine(OknoProgramu.Katalog("Podpisane").Sciezka, "a.xml"), OknoProgramu.Deklaracja("PIT-11.xml"));
            program.CzekajNaListe("Podpisane", 1);
            program.Zaznacz("Podpisane", "a.xml");

            program.Uruchom("Podpisane", "Wyślij zaznaczone pliki");

            Wyslany("a");
        }

        [Fact]
        public void J10_WyslijObierzPobieraUPOAOdrzuconymZapisujeBlad()
        {
            File.WriteAllText(Path.Combine(skrzynka, "dobry.xml"), OknoProgramu.Deklaracja("PIT-11.xml"));
            // An unclosed root element, so the file is not well-formed XML.
            File.WriteAllText(Path.Combine(skrzynka, "zly.xml"), "<Deklaracja>");
            // A file that is already in Wysłane; the test expects no .err to be written for it.
            File.WriteAllText(Path.Combine(wyslane, "stary.nieznany.xml"), "<a/>");

            program.Uruchom("Skrzynka nadawcza", "Wyślij/Obierz");

            string refId = Wyslany("dobry");
            string zly = Directory.GetFiles(wyslane, "zly.*.xml").Single();
            Assert.Contains("niepoprawny XML", File.ReadAllText(zly + ".err"));
            // Substring(4) drops "zly." and leaves "<ref>.xml", the confirmation name that a
            // rejected file must not get.
            Assert.False(File.Exists(Path.Combine(wyslane, "UPO", Path.GetFileName(zly).Substring(4))));
            Assert.False(File.Exists(Path.Combine(wyslane, "stary.nieznany.xml.err")));
            // Three rows are expected (dobry, zly, stary): .err files and the UPO subfolder are
            // not listed.
            Dokument dokument = program.CzekajNaListe("Wysłane", 3).Single(d => d.NazwaPliku.Contains(refId));
            Assert.Equal("Drukuj UPO", program.W(() => dokument.UPO));
        }

        [Fact]
        public void J10_BramkaNiedostepnaNicNiePrzenosi()
        {
            File.WriteAllText(Path.Combine(skrzynka, "a.xml"), OknoProgramu.Deklaracja("PIT-11.xml"));
            // The finally block starts a fresh server even when Uruchom's wait assertion throws,
            // so later tests still have a gateway.
            program.Serwer.Stop();
            try
            {
                // The action is run from the Wysłane node, and the outbox is still expected to be
                // sent from.
                program.Uruchom("Wysłane", "Wyślij/Obierz");
            }
            finally
            {
                program.UruchomBramke();
            }
            Assert.True(File.Exists(Path.Combine(skrzynka, "a.xml")));
            Assert.Empty(Directory.GetFiles(wyslane));
        }

        [Fact]
        public void J11_UPOZawieraNumerISkrotWyslanegoPliku()
        {
            string tresc = OknoProgramu.Deklaracja("PIT-11.xml");
            File.WriteAllText(Path.Combine(skrzynka, "a.xml"), tresc);
            program.Uruchom("Skrzynka nadawcza", "Wyślij/Obierz");
            string refId = Wyslany("a");

            Upo upo = program.CzekajNaListe("Wysłane", 1)[0].PobierzUPO();

            Assert.Equal(refId, upo.NumerReferencyjny);
            // GetFiles is not recursive, so Single finds only the sent file; BitConverter gives
            // uppercase hex pairs joined by dashes, which are removed.
            Assert.Equal(BitConverter.ToString(SHA256.Create().ComputeHash(File.ReadAllBytes(Directory.GetFiles(wyslane).Single()))).Replace("-", ""), upo.SkrotDokumentu);
            Assert.Equal("PIT-11", upo.KodFormularza);
            Assert.Equal("1111111111", upo.NIP);
        }
    }
}
