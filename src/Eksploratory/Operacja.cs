using DevExpress.XtraBars;

namespace Ralsavel.Eksploratory
{
    /// <summary>
    /// Czynność katalogu: nazwa przycisku i zadanie wywoływane po jego naciśnięciu.
    /// </summary>
    public class Operacja
    {
        public string Nazwa { get; set; }

        public ItemClickEventHandler Zadanie { get; set; }
    }
}
