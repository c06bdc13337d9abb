// Stand-in for the Livet MVVM library: DispatcherHelper, kept apart so that loading the view models does not
// need the Dispatcher type.
using System.Windows.Threading;

namespace Livet
{
    public static class DispatcherHelper
    {
        public static Dispatcher UIDispatcher { get; set; }
    }
}
