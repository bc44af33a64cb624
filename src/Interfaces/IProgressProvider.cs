namespace Ralsavel.eDeklaracje.Interfaces
{
    public interface IProgressProvider
    {
        // proces wykonujący daną czynność
        void Run(IProgressView view);
    }

    /// <summary>
    /// Interface widoku progress bar z odliczaniem
    /// </summary>
    public interface IProgressView
    {
        // zmiana procesu wykonującego daną czynność
        void SetIProgessProvider(IProgressProvider iProgessProvider);
        // podaj liczbę odliczoną do postępu
        void ProgressCounted(int c);
        // dodaj 1 do postępu
        void ProgressAdd();
        // Ustaw napisy
        void SetCaption(string caption);
        void SetStatus(string status);
        // Metody informacyjne
        bool IsCancel();
        // zamknij okno postępu
        void Close();
    }
}
