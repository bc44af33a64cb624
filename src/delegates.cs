/*
 * Callback signatures for adding one to a count, setting a total count and writing log text.
 */
namespace Ralsavel.eDeklaracje
{
    public delegate void AddCount();
    public delegate void AllCount(int count);
    public delegate void WriteToLog(string text);
}
