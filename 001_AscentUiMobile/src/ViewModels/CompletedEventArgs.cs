/*
 * Carries an operation's success flag and user-facing message to completion callbacks.
 */
namespace Ascent.Ui.Mobile.ViewModels
{
    public class CompletedEventArgs
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public CompletedEventArgs()
        {
        }
    }
}
