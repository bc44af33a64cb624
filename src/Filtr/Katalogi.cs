/*
 * A list of folders that also indexes them by name and records the folder it belongs to.
 * PobierzKatalogi builds the six top-level working folders once, under a lock, and every later
 * call returns that same set.
 */
using System.Collections.Generic;

namespace Ralsavel.eDeklaracje.Filtr
{
    /// <summary>
    /// Zbiór katalogów; PobierzKatalogi zwraca sześć katalogów roboczych programu.
    /// </summary>
    public class Katalogi : List<Katalog>
    {
        private static readonly object __syncLock = new object();
        /// <summary>
        /// This is the shared top-level set, created lazily inside the lock.
        /// </summary>
        private static Katalogi __Katalogi;

        private readonly Katalog _Parent;
        private readonly Dictionary<string, Katalog> _PodKatalogiDict = new Dictionary<string, Katalog>();

        public Katalogi(Katalog parent)
        {
            _Parent = parent;
        }

        public static Katalogi PobierzKatalogi()
        {
            lock (__syncLock)
            {
                if (__Katalogi == null)
                {
                    __Katalogi = new Katalogi(null);
                    // The names must be distinct, because Dodaj also puts them in a dictionary
                    // that throws on a duplicate key. Bramka looks up "Skrzynka nadawcza" and
                    // "Wysłane" by these exact strings.
                    foreach (string nazwa in new string[] { "Robocze", "Do podpisania", "Niezweryfikowane", "Podpisane", "Skrzynka nadawcza", "Wysłane" })
                        __Katalogi.Dodaj(new Katalog(nazwa));
                }
                return __Katalogi;
            }
        }

        /// <summary>
        /// Katalog, do którego należy zbiór; null dla katalogów głównych.
        /// </summary>
        public Katalog Parent
        {
            get { return _Parent; }
        }

        public Dictionary<string, Katalog> PodKatalogiDict
        {
            get { return _PodKatalogiDict; }
        }

        private void Dodaj(Katalog katalog)
        {
            // Each folder is tied to this collection before it is stored in both the list and the
            // name index.
            katalog.Parent = this;
            Add(katalog);
            _PodKatalogiDict.Add(katalog.Nazwa, katalog);
        }

        internal void RefreshCaption()
        {
            // The refresh is passed up to the owning folder; the top-level set has no parent, so
            // nothing happens there.
            if (Parent != null) Parent.RefreshCaption();
        }
    }
}
