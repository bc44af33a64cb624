using System;
using System.Configuration;

namespace Ralsavel.eDeklaracje.Config
{
    /// <summary>
    /// Ustawienia programu z App.config (appSettings).
    /// </summary>
    public static class Konfiguracja
    {
        /// <summary>
        /// Katalog użytkownika z ustawienia KatalogUzytkownika, a gdy jest puste, katalog dokumentów użytkownika.
        /// </summary>
        public static string PobierzKatalogUzytkownika()
        {
            string katalog = ConfigurationManager.AppSettings["KatalogUzytkownika"];
            if (string.IsNullOrEmpty(katalog))
                katalog = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return katalog;
        }

        public static string NazwaAplikacji
        {
            get { return ConfigurationManager.AppSettings["NazwaAplikacji"]; }
        }
    }
}
