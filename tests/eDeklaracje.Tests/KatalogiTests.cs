/*
 * Checks the folder tree and the per-folder lists against what is on disk: node captions with
 * counts, files created or renamed by other processes, selection and deletion actions, and folder
 * lookup relative to the working directory. Each test starts from empty folders through Wyczysc,
 * and all reads of window controls go through W onto the window thread.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ralsavel.eDeklaracje.BO;
using Xunit;

namespace Ralsavel.eDeklaracje.Tests
{
    [Collection("Program")]
    public class KatalogiTests
    {
        private readonly OknoProgramu program;

        public KatalogiTests(OknoProgramu program)
        {
            this.program = program;
            program.Wyczysc();
        }

        [Fact]
        public void J1_OknoPokazujeSzescKatalogowZLicznikamiKtoreSledzaDysk()
        {
            // The TreeView belongs to the window thread, so its nodes are read through W.
            string[] wezly = program.W(() => program.Okno.treeKatalogi.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
            // Expects both the order and the zero counts.
            Assert.Equal(new[] { "Robocze (0)", "Do podpisania (0)", "Niezweryfikowane (0)", "Podpisane (0)", "Skrzynka nadawcza (0)", "Wysłane (0)" }, wezly);
            Assert.True(Directory.Exists(OknoProgramu.Katalog("Wysłane").Sciezka));

            string podpisane = OknoProgramu.Katalog("Podpisane").Sciezka;
            File.WriteAllText(Path.Combine(podpisane, "a.xml"), "<a/>");
            program.CzekajNaListe("Podpisane", 1);
            // Index 3 is Podpisane, following the order asserted above.
            OknoProgramu.Czekaj(() => program.W(() => program.Okno.treeKatalogi.Nodes[3].Text) == "Podpisane (1)");

            // Inny program zapisuje plik tymczasowy i zmienia jego nazwę na .xml.
            File.WriteAllText(Path.Combine(podpisane, "b.tmp"), "<b/>");
            // The rename is done by an external mv process, so the program sees a .tmp renamed to
            // .xml instead of a new .xml file; mv has to be on PATH.
            Process.Start(new ProcessStartInfo("mv", "b.tmp b.xml") { WorkingDirectory = podpisane, UseShellExecute = false }).WaitForExit();
            // Ordered by name because the list order is not part of the check.
            Assert.Equal(new[] { "a.xml", "b.xml" }, program.CzekajNaListe("Podpisane", 2).Select(d => d.NazwaPlikuBezSciezki()).OrderBy(n => n));
        }

        [Fact]
        public void J1_LicznikWyslanychPomijaPotwierdzeniaUPO()
        {
            string wyslane = OknoProgramu.Katalog("Wysłane").Sciezka;
            Directory.CreateDirectory(Path.Combine(wyslane, "UPO"));
            File.WriteAllText(Path.Combine(wyslane, "UPO", "r.xml"), "<a/>");
            // "a.r.xml" has the sent-file naming, while the confirmation in UPO must stay out of
            // the count.
            File.WriteAllText(Path.Combine(wyslane, "a.r.xml"), "<a/>");
            program.CzekajNaListe("Wysłane", 1);
            // RefreshCaption runs on the window thread; the delegate returns 0 only because W
            // needs a result.
            program.W(delegate { OknoProgramu.Katalog("Wysłane").RefreshCaption(); return 0; });
            Assert.Equal("Wysłane (1)", OknoProgramu.Katalog("Wysłane").Caption);
        }

        [Fact]
        public void J3_ZaznaczAnulujIUsunZaznaczone()
        {
            string robocze = OknoProgramu.Katalog("Robocze").Sciezka;
            File.WriteAllText(Path.Combine(robocze, "a.xml"), "<a/>");
            File.WriteAllText(Path.Combine(robocze, "b.xml"), "<b/>");
            program.CzekajNaListe("Robocze", 2);

            program.Uruchom("Robocze", "Zaznacz wszystkie pliki");
            Assert.All(program.Dokumenty("Robocze"), d => Assert.True(d.Selected));
            program.Uruchom("Robocze", "Anuluj zaznaczenie plików");
            Assert.All(program.Dokumenty("Robocze"), d => Assert.False(d.Selected));

            // With nothing selected, deleting must leave both files.
            program.Uruchom("Robocze", "Usuń zaznaczone pliki");
            Assert.Equal(2, Directory.GetFiles(robocze).Length);

            program.Zaznacz("Robocze", "a.xml");
            program.Uruchom("Robocze", "Usuń zaznaczone pliki");
            // Waits for the list to shrink to one row before reading it.
            Assert.Equal("b.xml", Path.GetFileName(program.CzekajNaListe("Robocze", 1)[0].NazwaPliku));
            Assert.Equal(new[] { "b.xml" }, Directory.GetFiles(robocze).Select(Path.GetFileName));
        }

        [Fact]
        public void J13_DokumentyZKatalogowZUstawienIWszystkieZPodkatalogami()
        {
            // Relative paths, resolved against the test's working directory.
            Directory.CreateDirectory("Do podpisania");
            Directory.CreateDirectory(Path.Combine("Podpisane", "UPO"));
            File.WriteAllText(Path.Combine("Do podpisania", "a.xml"), "<a/>");
            File.WriteAllText(Path.Combine("Podpisane", "b.xml"), "<b/>");
            File.WriteAllText(Path.Combine("Podpisane", "UPO", "c.xml"), "<c/>");
            try
            {
                Dokumenty dokumenty = program.W(() => Dokumenty.Get(program.Okno));
                // Dokumenty.Get is expected to take a.xml and b.xml from these two folders, but
                // not c.xml from the UPO subfolder.
                Assert.Equal(new[] { "a.xml", "b.xml" }, dokumenty.Select(d => Path.GetFileName(d.NazwaPliku)));
                // PobierzWszystkieDokumenty is expected to descend into subfolders, so c.xml is
                // included.
                Assert.Equal(new[] { "b.xml", "c.xml" }, Dokumenty.PobierzWszystkieDokumenty("Podpisane").Select(d => Path.GetFileName(d.NazwaPliku)).OrderBy(n => n));
            }
            finally
            {
                // Deleted in finally so that later tests do not see these folders even after a
                // failure.
                Directory.Delete("Do podpisania", true);
                Directory.Delete("Podpisane", true);
            }
        }
    }
}
