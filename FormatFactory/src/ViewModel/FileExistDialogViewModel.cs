/*
 * Backs the yes/no confirmation dialog: the caller sets Title and Content before it shows, and the
 * chosen answer becomes the dialog's result.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;

namespace FormatFactory.ViewModel
{
    public class FileExistDialogViewModel : ViewModelBase, IDialogResultable<bool>
    {
        private string title;
        private string content;

        public string Title { get => title; set => Set(() => Title, ref title, value); }
        public string Content { get => content; set => Set(() => Content, ref content, value); }
        /// <summary>
        /// True after Yes; false after No or when the dialog closes otherwise.
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// Set by the dialog host; closes the dialog and hands Result to the awaiting caller.
        /// </summary>
        public Action CloseAction { get; set; }
        public RelayCommand YesCommand { get; set; }
        public RelayCommand NoCommand { get; set; }

        public FileExistDialogViewModel()
        {
            YesCommand = new RelayCommand(() => Answer(true));
            NoCommand = new RelayCommand(() => Answer(false));
        }

        private void Answer(bool result)
        {
            Result = result;
            CloseAction?.Invoke();
        }
    }
}
