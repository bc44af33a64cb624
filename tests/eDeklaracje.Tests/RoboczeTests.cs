/*
 * Covers the Robocze and later workflow steps: importing files from the user export folder,
 * verifying that splits files into Do podpisania or Niezweryfikowane with .err reports, cancelling
 * a verification between files, showing the stored errors, and signing the selected files. Every
 * test starts with empty folders through Wyczysc and writes its own inputs, mostly the PIT-11
 * sample passed through OknoProgramu.Deklaracja.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ralsavel.eDeklaracje.BO;
using Ralsavel.eDeklaracje.Forms;
using Xunit;

namespace Ralsavel.eDeklaracje.Tests
{
    [Collection("Program")]
    public class RoboczeTests
    {
        private readonly OknoProgramu program;
        private readonly string robocze;

        public RoboczeTests(OknoProgramu program)
        {
            this.program = program;
            program.Wyczysc();
            robocze = OknoProgramu.Katalog("Robocze").Sciezka;
        }

        [Fact]
        public void J4_ImportPrzenosiPlikiZExportPitPodNowymiNazwami()
        {
            // A relative path under the working directory; only files in Export/Pit are expected
            // to be imported, while b.xml one level up must stay.
            string pit = Path.Combine("Uzytkownik", "Fir1", "Export", "Pit");
            Directory.CreateDirectory(pit);
            File.WriteAllText(Path.Combine(pit, "a.xml"), "<a/>");
            File.WriteAllText(Path.Combine("Uzytkownik", "Fir1", "b.xml"), "<b/>");
            try
            {
                program.Uruchom("Robocze", "Importuj pliki");

                Assert.Empty(Directory.GetFiles(pit));
                string zaimportowany = Path.GetFileName(Directory.GetFiles(robocze).Single());
                // Imported files are expected to get a new name of 32 hex digits.
                Assert.Matches("^[0-9a-f]{32}\\.xml$", zaimportowany);
                Assert.Equal("<a/>", File.ReadAllText(Path.Combine(robocze, zaimportowany)));
                Assert.True(File.Exists(Path.Combine("Uzytkownik", "Fir1", "b.xml")));
            }
            finally
            {
                Directory.Delete("Uzytkownik", true);
            }
        }

        [Fact]
        public void J5_WeryfikacjaRozdzielaPlikiIZapisujeBledy()
        {
            File.WriteAllText(Path.Combine(robocze, "poprawny.xml"), OknoProgramu.Deklaracja("PIT-11.xml"));
            // Changes one value while the file stays well-formed; the error is expected to name
            // the WariantFormularza element.
            File.WriteAllText(Path.Combine(robocze, "bledny.xml"), OknoProgramu.Deklaracja("PIT-11.xml").Replace(">17<", ">x<"));
            // Removing the closing root tag makes the file malformed.
            File.WriteAllText(Path.Combine(robocze, "zepsuty.xml"), OknoProgramu.Deklaracja("PIT-11.xml").Replace("</Deklaracja>", ""));
            // Copied without the schema rewrite; the expected "schematu" matches WalidujPlik's
            // message for a file that names no schema.
            File.WriteAllText(Path.Combine(robocze, "bez-schematu.xml"), File.ReadAllText(Path.Combine(OknoProgramu.Dane, "PIT-40.xml")));
            program.CzekajNaListe("Robocze", 4);

            program.Uruchom("Robocze", "Weryfikuj wszystkie pliki");

            string niezweryfikowane = OknoProgramu.Katalog("Niezweryfikowane").Sciezka;
            Assert.Empty(Directory.GetFiles(robocze));
            Assert.True(File.Exists(Path.Combine(OknoProgramu.Katalog("Do podpisania").Sciezka, "poprawny.xml")));
            Assert.Contains("WariantFormularza", File.ReadAllText(Path.Combine(niezweryfikowane, "bledny.xml.err")));
            Assert.NotEmpty(File.ReadAllText(Path.Combine(niezweryfikowane, "zepsuty.xml.err")));
            Assert.Contains("schematu", File.ReadAllText(Path.Combine(niezweryfikowane, "bez-schematu.xml.err")));
            Assert.False(File.Exists(Path.Combine(niezweryfikowane, "poprawny.xml.err")));
        }

        [Fact]
        public void J5_AnulujPrzerywaWeryfikacjeMiedzyPlikami()
        {
            // Sixty files, so that verification is still running when the cancel is clicked.
            for (int i = 0; i < 60; i++)
                File.WriteAllText(Path.Combine(robocze, i + ".xml"), OknoProgramu.Deklaracja("PIT-11.xml"));
            program.CzekajNaListe("Robocze", 60);

            // Pressing the action and the progress form's only button in one window-thread call
            // makes the cancel follow at once; the form is expected to be open when Nacisnij
            // returns.
            program.W(delegate
            {
                program.Nacisnij("Robocze", "Weryfikuj wszystkie pliki");
                Application.OpenForms.OfType<ProgressForm>().Single().Controls.OfType<Button>().Single().PerformClick();
                return 0;
            });
            program.CzekajNaKoniec();

            // At least one file left unverified shows that the cancel took effect.
            Assert.NotEmpty(Directory.GetFiles(robocze));
        }

        [Fact]
        public void J6_PlikZBledamiPokazujeBledy()
        {
            string niezweryfikowane = OknoProgramu.Katalog("Niezweryfikowane").Sciezka;
            // The .err file is written before the .xml so that it is already there when the row
            // appears.
            File.WriteAllText(Path.Combine(niezweryfikowane, "a.xml.err"), "błąd schematu");
            File.WriteAllText(Path.Combine(niezweryfikowane, "a.xml"), "<a/>");
            Dokument dokument = program.CzekajNaListe("Niezweryfikowane", 1)[0];

            Assert.Equal("Pokaż błędy", dokument.UPO);
            Assert.Equal("błąd schematu", dokument.PobierzBlad());
        }

        [Fact]
        public void J7_PodpisPrzenosiZaznaczonePlikiDoPodpisanych()
        {
            string doPodpisania = OknoProgramu.Katalog("Do podpisania").Sciezka;
            File.WriteAllText(Path.Combine(doPodpisania, "a.xml"), "<a/>");
            File.WriteAllText(Path.Combine(doPodpisania, "b.xml"), "<b/>");
            program.CzekajNaListe("Do podpisania", 2);
            program.Zaznacz("Do podpisania", "a.xml");

            // The PodpisPliki stub only moves the file, so a.xml arrives unsigned in Podpisane and
            // the unselected b.xml stays behind.
            program.Uruchom("Do podpisania", "Podpisz zaznaczone pliki");

            Assert.Equal(new[] { "b.xml" }, Directory.GetFiles(doPodpisania).Select(Path.GetFileName));
            Assert.Equal(new[] { "a.xml" }, Directory.GetFiles(OknoProgramu.Katalog("Podpisane").Sciezka).Select(Path.GetFileName));
        }
    }
}
