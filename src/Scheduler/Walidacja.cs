/*
 * Validates each file in the folder registered as "Robocze" and sorts it. A file that passes moves
 * to "Do podpisania"; one that fails or throws moves to "Niezweryfikowane", with its error text
 * appended to a .err file beside it. LockObject.__runing, guarded by LockObject.__syncLock, keeps
 * a second Waliduj from starting while one is in progress. Waliduj shows a ProgressForm with this
 * object as provider, and Run does the work and clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using Ralsavel.eDeklaracje.BO;
using WaproeDeklaracjeLibrary;
using System.Windows.Forms;
using Ralsavel.eDeklaracje.Forms;
using Ralsavel.eDeklaracje.Interfaces;

namespace Ralsavel.eDeklaracje.Scheduler
{
    public class Walidacja:IProgressProvider
    {
        private static Walidacja __Walidacja;

        /// <summary>
        /// Double-checked locking: the unlocked test skips the lock once the instance exists, and
        /// the locked test stops two threads from both creating one.
        /// </summary>
        public static Walidacja CreateInstance()
        {
            if (__Walidacja == null)
            {
                lock (LockObject.__syncLock)
                {
                    if (__Walidacja == null)
                    {
                        __Walidacja = new Walidacja();
                    }
                }
            }
            return __Walidacja;
        }


        private Walidacja()
        {

        }

        /// <summary>
        /// Uses the shared instance, so CreateInstance must have run first.
        /// </summary>
        private static void Scheduler(Object obj)
        {
            __Walidacja.Waliduj();
        }
        
        public void Waliduj()
        {
            // The test and the set happen under one lock, so only one caller can switch the flag
            // on; a caller that finds it set returns at once.
            lock (LockObject.__syncLock)
            {
                if (LockObject.__runing)
                {
                    return;
                }
                else
                {
                    LockObject.__runing = true;
                }
            }
            Ralsavel.eDeklaracje.Filtr.Katalog katalog = Ralsavel.eDeklaracje.Filtr.Katalogi.PobierzKatalogi().PodKatalogiDict["Robocze"];
            // With nothing to validate, the flag is released here because no progress form is
            // shown.
            if (katalog.Dokumenty.Count == 0)
            {
                lock (LockObject.__syncLock)
                {
                    LockObject.__runing = false;
                }
                return;
            }
            ProgressForm pf = new ProgressForm();
            pf.SetIProgessProvider(this);
            pf.Show();
        }

        private void WalidujPliki(IProgressView view)
        {
            Ralsavel.eDeklaracje.Filtr.Katalog katalog = Ralsavel.eDeklaracje.Filtr.Katalogi.PobierzKatalogi().PodKatalogiDict["Robocze"];
            Ralsavel.eDeklaracje.Filtr.Katalog poprawne = Ralsavel.eDeklaracje.Filtr.Katalogi.PobierzKatalogi().PodKatalogiDict["Do podpisania"];
            Ralsavel.eDeklaracje.Filtr.Katalog bledne = Ralsavel.eDeklaracje.Filtr.Katalogi.PobierzKatalogi().PodKatalogiDict["Niezweryfikowane"];
            // Names are copied first, so the loop works on a fixed list while files are moved out
            // of the folder.
            List<string> pliki = new List<string>();
            foreach (Dokument item in katalog.Dokumenty)
            {
                pliki.Add(item.NazwaPliku);
            }
            view.SetCaption("Proszę czekać trwa walidacja ...");
            view.ProgressCounted(pliki.Count);
            foreach (string item in pliki)
            {
                System.Threading.Thread.Sleep(20);
                // Cancellation is checked before each file, so a started file is always finished.
                // No ProgressAdd is made for the file where the loop stops.
                if (view.IsCancel())
                {
                    break;
                }
                try 
                {
                    // An empty result means the file passed; any text is its error report.
                    string blad = EDeklaracje.WalidujPlik(item, null);
                    if (string.IsNullOrEmpty(blad))
                    {
                        try
                        {
                            string docelowy = System.IO.Path.Combine(poprawne.Sciezka, System.IO.Path.GetFileName(item));
                            Walidacja.PrzeniesPlik(item, docelowy);
                            poprawne.RefreshCaption();
                        }
                        catch {}
                    }
                    else
                    {
                        try
                        {
                            string docelowy = System.IO.Path.Combine(bledne.Sciezka, System.IO.Path.GetFileName(item));
                            Walidacja.PrzeniesPlik(item, docelowy);
                            bledne.RefreshCaption();

                            // The .err name is the moved file's full path plus .err, which is what
                            // Dokument.ErrorFile looks for. Append mode keeps reports from earlier
                            // runs.
                            using (TextWriter tw = new StreamWriter(System.IO.Path.Combine(bledne.Sciezka, System.IO.Path.GetFileName(item)+".err"),true))
                            {
                                tw.Write(blad);
                            }
                        }
                        catch { }

                    }
                }
                catch (Exception e)
                {
                    // A file that makes the validator throw is handled like a failed one, with the
                    // exception message as its report. Errors while moving or writing are
                    // swallowed and the loop goes on.
                    try
                    {
                        string docelowy = System.IO.Path.Combine(bledne.Sciezka, System.IO.Path.GetFileName(item));
                        Walidacja.PrzeniesPlik(item, docelowy);
                        bledne.RefreshCaption();
                        using (TextWriter tw = new StreamWriter(System.IO.Path.Combine(bledne.Sciezka, System.IO.Path.GetFileName(item)+".err"), true))
                        {
                            tw.Write(e.Message);
                        }
                    }
                    catch {}
                }
                view.ProgressAdd();
            }
            view.SetCaption("");
            view.ProgressCounted(0);
        }

        /// <summary>
        /// File.Move throws when the target exists, so a file of the same name in the target folder
        /// is deleted first.
        /// </summary>
        private static void PrzeniesPlik(string item, string docelowy)
        {
            if (File.Exists(docelowy))
                File.Delete(docelowy);
            File.Move(item, docelowy);
        }


        /// <summary>
        /// Validates, closes the view, then releases the flag so Waliduj can start again.
        /// </summary>
        public void Run(IProgressView view)
        {
            WalidujPliki(view);
            view.Close();
            lock (LockObject.__syncLock)
            {
                LockObject.__runing = false;
            }
        }
    }
}
