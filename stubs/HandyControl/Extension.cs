/*
 * Stand-in for HandyControl's dialog extensions (HandyControl is not served by any registry).
 * Initialize hands the content's DataContext to the caller before the dialog shows; GetResultAsync
 * gives the view model a CloseAction that closes the dialog and completes with its Result.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using HandyControl.Controls;

namespace HandyControl.Tools.Extension
{
    public interface IDialogResultable<T>
    {
        T Result { get; set; }

        Action CloseAction { get; set; }
    }

    public static class DialogExtension
    {
        public static Dialog Initialize<TContext>(this Dialog dialog, Action<TContext> configure)
        {
            if ((dialog.Content as FrameworkElement)?.DataContext is TContext context)
            {
                configure?.Invoke(context);
            }
            return dialog;
        }

        public static Task<T> GetResultAsync<T>(this Dialog dialog)
        {
            var completion = new TaskCompletionSource<T>();
            var resultable = (dialog.Content as FrameworkElement)?.DataContext as IDialogResultable<T>;
            if (resultable != null)
            {
                resultable.CloseAction = dialog.Close;
            }
            dialog.Closed += () => completion.TrySetResult(resultable != null ? resultable.Result : default(T));
            return completion.Task;
        }
    }
}
