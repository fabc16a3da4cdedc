/*
 * Holds the result of a plain yes-or-no leave confirmation dialog with no state of its own. Stay
 * closes with Result false and Leave closes with Result true, through the CloseAction the dialog
 * host supplies. It does not derive from ViewModelBase, so it raises no change notifications.
 */
using EasyPay.Model;
using EasyPay.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools.Extension;
using NetPowAnalysisUnite;
using System;

namespace EasyPay.ViewModel
{
    public class SureLeaveViewModel : IDialogResultable<bool>
    {
        public RelayCommand StayCommand { get; set; }
        public RelayCommand LeaveCommand { get; set; }

        public bool Result { get; set; }
        public Action CloseAction { get; set; }

        public SureLeaveViewModel()
        {
            StayCommand = new RelayCommand(Stay);
            LeaveCommand = new RelayCommand(Leave);
        }

        // 留下
        private void Stay()
        {
            Result = false;
            CloseAction?.Invoke();
        }
        private void Leave()
        {
            Result = true;
            CloseAction?.Invoke();
        }
    }
}
