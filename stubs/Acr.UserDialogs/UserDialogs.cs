// Stand-in for the Acr.UserDialogs package (the phone's loading overlay), which no registry here serves.
// Only the members the app calls: UserDialogs.Instance.Loading(...). When shown, the overlay writes its
// title as one line to standard output; disposing it hides it.
using System;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None
    }

    public interface IProgressDialog : IDisposable
    {
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new ConsoleUserDialogs();
    }

    class ConsoleUserDialogs : IUserDialogs
    {
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            if (show)
                Console.WriteLine(title);
            return new ConsoleProgressDialog();
        }
    }

    class ConsoleProgressDialog : IProgressDialog
    {
        public void Dispose()
        {
        }
    }
}
