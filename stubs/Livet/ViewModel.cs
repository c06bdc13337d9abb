// Stand-in for the Livet MVVM library: NotificationObject and ViewModel.
// They use no WPF type, so view models load and run under Mono.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Livet.Messaging;

namespace Livet
{
    public class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class ViewModel : NotificationObject
    {
        // Read-only, so XmlSerializer leaves it out of classes derived from ViewModel (009 AdminPasswordSettings).
        public InteractionMessenger Messenger { get; } = new InteractionMessenger();
    }
}
