using Livet;

namespace AutoDaily.ViewModels
{
    public class MessageBoxCheckVM : ViewModel
    {
        private string message;
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                RaisePropertyChanged("Message");
            }
        }

        private bool noShowAnymore;
        /// <summary>
        /// 次回から表示しない
        /// </summary>
        public bool NoShowAnymore
        {
            get { return noShowAnymore; }
            set
            {
                noShowAnymore = value;
                RaisePropertyChanged("NoShowAnymore");
            }
        }
    }
}
