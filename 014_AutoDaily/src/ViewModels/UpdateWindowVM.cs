/*
 * Exposes a single Update command whose only action is to ask the bound view to close by raising a
 * "Close" window action message. The class holds no state, and both its constructor and Initialize
 * are empty.
 */
using Livet;
using Livet.Commands;
using Livet.Messaging;
using Livet.Messaging.Windows;
using AutoDailyDevKit;
using MailSend;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;


namespace AutoDaily.ViewModels
{
    public class UpdateWindowVM : ViewModel
    {
        #region UpdateCommand
        private ViewModelCommand _UpdateCommand;

        public ViewModelCommand UpdateCommand
        {
            get
            {
                // Created on first access and reused for later bindings.
                if (_UpdateCommand == null)
                    _UpdateCommand = new ViewModelCommand(Update);
                return _UpdateCommand;
            }
        }

        public void Update()
        {
            this.Messenger.Raise(new WindowActionMessage(WindowAction.Close, "Close"));
        }
        #endregion


        public void Initialize()
        {
        }

        public UpdateWindowVM()
        {
        }
    }
}
