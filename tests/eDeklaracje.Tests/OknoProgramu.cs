using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Bramka;
using Ralsavel.eDeklaracje.BO;
using Ralsavel.eDeklaracje.Filtr;
using Ralsavel.eDeklaracje.Forms;
using Ralsavel.eDeklaracje.Scheduler;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ralsavel.eDeklaracje.Tests
{
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<OknoProgramu>
    {
    }

    /// <summary>
    /// Okno główne programu uruchomione jak w Program.Main, na własnym wątku, oraz atrapa bramki
    /// pod adresem z App.config testów.
    /// </summary>
    public class OknoProgramu : IDisposable
    {
        public const string AdresBramki = "http://localhost:8096/bramka/";
        /// <summary>
        /// The Dane folder next to the test assembly, holding the sample declarations and
        /// Deklaracja.xsd.
        /// </summary>
        public static readonly string Dane = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dane");

        public OknoGlowne Okno;
        public SerwerBramki Serwer;

        public OknoProgramu()
        {
            // The constructor blocks until Shown, so Okno is assigned and has a handle before any
            // Invoke.
            ManualResetEvent pokazane = new ManualResetEvent(false);
            Thread watek = new Thread(delegate()
            {
                Okno = new OknoGlowne();
                Okno.Shown += delegate { pokazane.Set(); };
                Application.Run(Okno);
            });
            // WinForms needs an STA thread; as a background thread it does not keep the test
            // process alive.
            watek.SetApartmentState(ApartmentState.STA);
            watek.IsBackground = true;
            watek.Start();
            pokazane.WaitOne();
            UruchomBramke();
        }

        public void UruchomBramke()
        {
            // Each call creates a new server instance, which is how
            // J10_BramkaNiedostepnaNicNiePrzenosi restarts it after Stop.
            Serwer = new SerwerBramki(AdresBramki, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bramka"));
            Serwer.Start();
        }

        public static Katalog Katalog(string nazwa)
        {
            return Katalogi.PobierzKatalogi().PodKatalogiDict[nazwa];
        }

        /// <summary>
        /// Control.Invoke runs the delegate on the window thread, blocks until it ends, and returns
        /// its result as object, which is then cast.
        /// </summary>
        public T W<T>(Func<T> funkcja)
        {
            return (T)Okno.Invoke(funkcja);
        }

        public Dokument[] Dokumenty(string katalog)
        {
            // ToArray runs on the window thread, so the caller gets a snapshot of the list.
            return W(() => Katalog(katalog).Dokumenty.ToArray());
        }

        /// <summary>Czeka, aż lista katalogu będzie mieć tyle wierszy, ile plików .xml jest na dysku.</summary>
        public Dokument[] CzekajNaListe(string katalog, int ile)
        {
            Czekaj(() => Dokumenty(katalog).Length == ile);
            return Dokumenty(katalog);
        }

        /// <summary>Wybiera katalog w drzewie okna i naciska przycisk czynności, potem czeka na jej koniec.</summary>
        public void Uruchom(string katalog, string operacja)
        {
            // Invoke waits only for the click itself; CzekajNaKoniec then polls until the work is
            // done.
            W(delegate { Nacisnij(katalog, operacja); return 0; });
            CzekajNaKoniec();
        }

        /// <summary>Wybiera katalog w drzewie i naciska przycisk czynności; wołane na wątku okna.</summary>
        public void Nacisnij(string katalog, string operacja)
        {
            // Single requires exactly one node whose Katalog in Tag has this name, and the same
            // holds for the button text below.
            Okno.treeKatalogi.SelectedNode = Okno.treeKatalogi.Nodes.Cast<TreeNode>().Single(n => ((Katalog)n.Tag).Nazwa == katalog);
            Okno.panelOperacje.Controls.OfType<Button>().Single(b => b.Text == operacja).PerformClick();
        }

        public void CzekajNaKoniec()
        {
            // Done means the LockObject.__runing flag is cleared and no ProgressForm is left open.
            Czekaj(() => !LockObject.__runing && Application.OpenForms.OfType<ProgressForm>().Count() == 0);
        }

        public void Zaznacz(string katalog, string plik)
        {
            // The assignment is the lambda's value, so it is a Func<bool> that W can run.
            W(() => Dokumenty(katalog).Single(d => Path.GetFileName(d.NazwaPliku) == plik).Selected = true);
        }

        public static string Deklaracja(string dane)
        {
            // Turns the relative schema name into an absolute path, "Deklaracja.xsd" becoming the
            // same file under Dane.
            return File.ReadAllText(Path.Combine(Dane, dane)).Replace("\"Deklaracja.xsd\"", "\"" + Path.Combine(Dane, "Deklaracja.xsd") + "\"");
        }

        /// <summary>Usuwa pliki ze wszystkich katalogów i czeka, aż listy okna będą puste.</summary>
        public void Wyczysc()
        {
            foreach (Katalog katalog in Katalogi.PobierzKatalogi())
            {
                // AllDirectories also empties the UPO subfolder; the folders themselves are kept.
                foreach (string plik in Directory.GetFiles(katalog.Sciezka, "*", SearchOption.AllDirectories))
                    File.Delete(plik);
                CzekajNaListe(katalog.Nazwa, 0);
            }
        }

        public static void Czekaj(Func<bool> warunek)
        {
            // Up to 300 tries 50 ms apart, about 15 seconds; the condition is checked once more so
            // that a timeout fails with a message.
            for (int i = 0; i < 300 && !warunek(); i++)
                Thread.Sleep(50);
            Assert.True(warunek(), "Nie doczekano się stanu");
        }

        public void Dispose()
        {
            // The server is stopped first; closing the window on its own thread ends
            // Application.Run.
            Serwer.Stop();
            Okno.Invoke(new MethodInvoker(Okno.Close));
        }
    }
}
