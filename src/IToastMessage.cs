/*
 * Declares long and short toast messages; only the long variant lets callers leave Args out.
 */
namespace DriverApp
{
    public interface IToastMessage
    {
        void LongMessage(string Title, string Message, string Args = null, bool OverModal = false);
        void ShortMessage(string Title, string Message, string Args, bool OverModal = false);
    }
}
