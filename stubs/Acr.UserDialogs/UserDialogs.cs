// Stand-in for the Acr.UserDialogs package (the phone's loading overlay), which no registry here serves.
// Only the members the app calls: UserDialogs.Instance.Loading(...). While shown, the overlay writes its
// title as one line to standard output; disposing it hides it.
using System;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        None,
        Clear,
        Black,
        Gradient
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new ConsoleUserDialogs();
    }

    class ConsoleUserDialogs : IUserDialogs
    {
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ConsoleProgressDialog { Title = title };
            if (show)
                dialog.Show();
            return dialog;
        }
    }

    class ConsoleProgressDialog : IProgressDialog
    {
        public string Title { get; set; }
        public bool IsShowing { get; private set; }

        public void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            Console.WriteLine(Title);
        }

        public void Hide() => IsShowing = false;

        public void Dispose() => Hide();
    }
}
