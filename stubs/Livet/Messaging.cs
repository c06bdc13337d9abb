// Stand-in for the Livet MVVM library: InteractionMessenger and the messages the view models raise.
// They use no WPF type; the XAML actions in Behaviors.cs do the window work and fill in Response.
using System;

namespace Livet.Messaging
{
    public class InteractionMessenger
    {
        public event EventHandler<InteractionMessageRaisedEventArgs> Raised;

        /// <summary>Hands the message to every listener (the InteractionMessageTrigger of the view) and returns it, with its Response set.</summary>
        public T Raise<T>(T message) where T : InteractionMessage
        {
            var handler = Raised;
            if (handler != null)
            {
                handler(this, new InteractionMessageRaisedEventArgs(message));
            }
            return message;
        }
    }

    public class InteractionMessageRaisedEventArgs : EventArgs
    {
        public InteractionMessageRaisedEventArgs(InteractionMessage message)
        {
            Message = message;
        }

        public InteractionMessage Message { get; private set; }
    }

    public class InteractionMessage
    {
        public InteractionMessage()
        {
        }

        public InteractionMessage(string messageKey)
        {
            MessageKey = messageKey;
        }

        public string MessageKey { get; set; }
    }

    public enum TransitionMode
    {
        Modal
    }

    /// <summary>Asks the view to open the window of its TransitionInteractionMessageAction with ViewModel as DataContext.</summary>
    public class TransitionMessage : InteractionMessage
    {
        public TransitionMessage(ViewModel viewModel, string messageKey)
            : base(messageKey)
        {
            ViewModel = viewModel;
        }

        public ViewModel ViewModel { get; private set; }

        /// <summary>The window's dialog result, when opened modally.</summary>
        public bool? Response { get; set; }
    }

    // The values of the WPF MessageBoxButton and MessageBoxImage members the views name.
    public enum ConfirmationButton
    {
        OKCancel = 1
    }

    public enum ConfirmationImage
    {
        Question = 32
    }

    public class ConfirmationMessage : InteractionMessage
    {
        public string Text { get; set; }

        public string Caption { get; set; }

        public ConfirmationButton Button { get; set; }

        public ConfirmationImage Image { get; set; }

        /// <summary>True when the user chose OK or Yes.</summary>
        public bool? Response { get; set; }
    }
}

namespace Livet.Messaging.Windows
{
    public enum WindowAction
    {
        Close
    }

    public class WindowActionMessage : InteractionMessage
    {
        /// <summary>Action stays Close.</summary>
        public WindowActionMessage(string messageKey)
            : base(messageKey)
        {
        }

        public WindowActionMessage(WindowAction action, string messageKey)
            : base(messageKey)
        {
            Action = action;
        }

        public WindowAction Action { get; private set; }
    }
}

namespace Livet.Messaging.IO
{
    public class SavingFileSelectionMessage : InteractionMessage
    {
        public string Title { get; set; }

        public string Filter { get; set; }

        public string FileName { get; set; }

        /// <summary>The chosen paths, or null when the user cancelled.</summary>
        public string[] Response { get; set; }
    }
}

namespace Livet.EventListeners
{
    // Nothing of this namespace is used; it exists because view models of 009 import it.
    internal static class EventListenersNamespace
    {
    }
}
