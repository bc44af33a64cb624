/*
 * Runs one send-and-collect pass against the gateway. It posts every XML file in the outbox and
 * moves each accepted file into the sent folder with its refId in the name. It then requests a
 * receipt for every sent file that has neither a receipt nor an error file. WysljiObierz shows a
 * ProgressForm with this object as provider, so Run executes on that form's worker thread. A
 * shared flag under LockObject.__syncLock keeps a second pass from starting while one runs, and
 * Run clears it after closing the view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Ralsavel.eDeklaracje.BO;
using Ralsavel.eDeklaracje.Filtr;
using Ralsavel.eDeklaracje.Forms;
using Ralsavel.eDeklaracje.Interfaces;
using Ralsavel.eDeklaracje.pl.gov.edeklaracje.test_bramka;

namespace Ralsavel.eDeklaracje.Scheduler
{
    /// <summary>
    /// Wysyła pliki ze skrzynki nadawczej do bramki i pobiera UPO dla plików wysłanych.
    /// </summary>
    public class Bramka : IProgressProvider
    {
        private static Bramka __Bramka;

        public static Bramka CreateInstance()
        {
            // Double-checked creation: the outer test skips the lock once the instance exists, and
            // the inner test stops two threads from each creating one.
            if (__Bramka == null)
            {
                lock (LockObject.__syncLock)
                {
                    if (__Bramka == null)
                    {
                        __Bramka = new Bramka();
                    }
                }
            }
            return __Bramka;
        }

        private Bramka()
        {

        }

        public void WysljiObierz()
        {
            lock (LockObject.__syncLock)
            {
                // The test and the set happen under one lock, so only one caller gets past while a
                // pass is running.
                if (LockObject.__runing)
                {
                    return;
                }
                else
                {
                    LockObject.__runing = true;
                }
            }
            ProgressForm pf = new ProgressForm();
            pf.SetIProgessProvider(this);
            // Show returns at once; the pass runs on the form's thread after the form appears.
            pf.Show();
        }

        private void WyslijPliki(IProgressView view, GateService bramka)
        {
            Katalog skrzynka = Katalogi.PobierzKatalogi().PodKatalogiDict["Skrzynka nadawcza"];
            Katalog wyslane = Katalogi.PobierzKatalogi().PodKatalogiDict["Wysłane"];
            // The file list is taken once, so files added later wait for the next pass.
            string[] pliki = Directory.GetFiles(skrzynka.Sciezka, "*.xml");
            view.SetCaption("Proszę czekać trwa wysyłanie ...");
            view.ProgressCounted(pliki.Length);
            foreach (string plik in pliki)
            {
                if (view.IsCancel())
                {
                    break;
                }
                int status;
                string statusOpis;
                string refId = bramka.sendDocument(File.ReadAllBytes(plik), out status, out statusOpis);
                view.SetStatus(statusOpis);
                // A non-empty refId means the file was accepted. Otherwise the file stays in the
                // outbox and is sent again on the next pass.
                if (!string.IsNullOrEmpty(refId))
                {
                    // For example, "a.xml" with refId "abc" becomes "a.abc.xml" in the sent
                    // folder.
                    File.Move(plik, Path.Combine(wyslane.Sciezka, Path.GetFileNameWithoutExtension(plik) + "." + refId + ".xml"));
                    skrzynka.RefreshCaption();
                    wyslane.RefreshCaption();
                }
                view.ProgressAdd();
            }
        }

        private void OdbierzUPO(IProgressView view, GateService bramka)
        {
            Katalog wyslane = Katalogi.PobierzKatalogi().PodKatalogiDict["Wysłane"];
            string katalogUPO = Path.Combine(wyslane.Sciezka, "UPO");
            Directory.CreateDirectory(katalogUPO);
            List<Dokument> oczekujace = new List<Dokument>();
            foreach (string plik in Directory.GetFiles(wyslane.Sciezka, "*.xml"))
            {
                Dokument dokument = Dokument.GetChild(plik, null);
                // A file counts as waiting while it has neither a receipt file nor an error file.
                if (string.IsNullOrEmpty(dokument.UPOFile) && string.IsNullOrEmpty(dokument.ErrorFile))
                    oczekujace.Add(dokument);
            }
            view.SetCaption("Proszę czekać trwa pobieranie UPO ...");
            view.ProgressCounted(oczekujace.Count);
            foreach (Dokument dokument in oczekujace)
            {
                if (view.IsCancel())
                {
                    break;
                }
                int status;
                string statusOpis;
                string refId = dokument.PobierzRefId();
                string upo = bramka.requestUPO(refId, "pl", out status, out statusOpis);
                view.SetStatus(statusOpis);
                // 200: UPO gotowe; od 400: dokument odrzucony; inne: dokument czeka na kolejne pobranie.
                if (status == 200)
                    File.WriteAllText(Path.Combine(katalogUPO, refId + ".xml"), upo);
                else if (status >= 400)
                    File.WriteAllText(dokument.NazwaPliku + ".err", statusOpis);
                view.ProgressAdd();
            }
            // This runs on the worker thread, so the rebinding goes through the form's Invoke; it
            // is skipped when no form was set.
            if (wyslane.Control != null)
                wyslane.Control.Invoke(new MethodInvoker(wyslane.Dokumenty.ResetBindings));
        }

        public void Run(IProgressView view)
        {
            try
            {
                // One client serves both steps; its URL comes from the GateService appSettings
                // entry.
                GateService bramka = new GateService();
                WyslijPliki(view, bramka);
                // After a cancel, this still lists the waiting files but stops at its first
                // IsCancel check.
                OdbierzUPO(view, bramka);
            }
            catch (Exception e)
            {
                view.SetStatus(e.Message);
            }
            view.Close();
            lock (LockObject.__syncLock)
            {
                // Cleared last, so that a new pass can start.
                LockObject.__runing = false;
            }
        }
    }
}
