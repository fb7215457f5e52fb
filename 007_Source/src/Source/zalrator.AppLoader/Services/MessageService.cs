using zalrator.AppLoader.Views;
using System;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// MessageService: shows a text in a message window
    /// </summary>
    public class MessageService
    {
        public void Show(string title, string text, bool dialog)
        {
            var view = new MessageView(title, text);
            if (dialog)
                view.ShowDialog();
            else
                view.Show();
        }

        public void Show(string text, bool dialog)
        {
            Show(typeof(MessageService).Assembly.GetName().Name, text, dialog);
        }

        public void Show(Exception exception)
        {
            Show(exception.GetType().Name, exception.ToString(), true);
        }
    }
}
