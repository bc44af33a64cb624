// Stand-in for the declaration gateway (bramka eDeklaracji), which can't be reached here: a small
// SOAP server on localhost answering sendDocument and requestUPO. It keeps each document it gets
// in the folder Dokumenty beside it under a new refId, and builds each receipt (UPO) from it.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Bramka
{
    public class SerwerBramki
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ns = "http://e-deklaracje.mf.gov.pl/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _katalog;

        public SerwerBramki(string adres, string katalog)
        {
            _listener.Prefixes.Add(adres);
            _katalog = katalog;
            Directory.CreateDirectory(katalog);
        }

        public static void Main()
        {
            string adres = ConfigurationManager.AppSettings["adres"];
            new SerwerBramki(adres, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dokumenty")).Start();
            Console.WriteLine("Atrapa bramki nasłuchuje pod adresem " + adres);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            Thread watek = new Thread(Nasluchuj);
            watek.IsBackground = true;
            watek.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Nasluchuj()
        {
            while (true)
            {
                HttpListenerContext kontekst;
                try
                {
                    kontekst = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                XElement wywolanie = XDocument.Load(kontekst.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                XElement odpowiedz = wywolanie.Name == Ns + "sendDocument"
                    ? SendDocument(Convert.FromBase64String((string)wywolanie.Element(Ns + "document")))
                    : RequestUPO((string)wywolanie.Element(Ns + "refId"));
                kontekst.Response.ContentType = "text/xml; charset=utf-8";
                using (Stream strumien = kontekst.Response.OutputStream)
                {
                    new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body", odpowiedz))).Save(strumien);
                }
            }
        }

        private static XElement Odpowiedz(string nazwa, string wynik, string wartosc, int status, string statusOpis)
        {
            return new XElement(Ns + nazwa, new XElement(Ns + wynik, wartosc), new XElement(Ns + "status", status), new XElement(Ns + "statusOpis", statusOpis));
        }

        private XElement SendDocument(byte[] dokument)
        {
            string refId = Guid.NewGuid().ToString("N");
            File.WriteAllBytes(Path.Combine(_katalog, refId + ".xml"), dokument);
            // This stub stores whatever bytes arrive and answers status 100 for every document. It
            // makes none of the signature or schema checks that the real gateway performs before
            // accepting a document.
            return Odpowiedz("sendDocumentResponse", "refId", refId, 100, "Dokument przyjęty do przetwarzania");
        }

        private XElement RequestUPO(string refId)
        {
            string plik = Path.Combine(_katalog, refId + ".xml");
            if (!File.Exists(plik))
                return Odpowiedz("requestUPOResponse", "upo", "", 300, "Brak dokumentu o numerze referencyjnym " + refId);
            byte[] dokument = File.ReadAllBytes(plik);
            XDocument deklaracja;
            try
            {
                deklaracja = XDocument.Load(new MemoryStream(dokument));
            }
            catch (XmlException e)
            {
                return Odpowiedz("requestUPOResponse", "upo", "", 401, "Dokument odrzucony, niepoprawny XML: " + e.Message);
            }
            XElement upo = new XElement("Potwierdzenie",
                new XElement("NumerReferencyjny", refId),
                new XElement("DataWplyniecia", File.GetLastWriteTime(plik).ToString("yyyy-MM-dd HH:mm:ss")),
                new XElement("KodFormularza", (string)deklaracja.Descendants().FirstOrDefault(x => x.Name.LocalName == "KodFormularza")),
                new XElement("NIP", (string)deklaracja.Descendants().FirstOrDefault(x => x.Name.LocalName == "NIP")),
                new XElement("SkrotDokumentu", BitConverter.ToString(SHA256.Create().ComputeHash(dokument)).Replace("-", "")));
            return Odpowiedz("requestUPOResponse", "upo", upo.ToString(), 200, "Przetwarzanie dokumentu zakończone poprawnie, pobierz UPO");
        }
    }
}
