/*
 * Contract shared by FileLog and MemLog, so either backing store can be used.
 */
namespace Tallenex.Logging
{
    public interface ILog
    {
        bool IsStamped { get; set; }

        void Write(string text);

        void WriteLine(string text);

        void Clear();

        string Read();

        void Show();
    }
}
