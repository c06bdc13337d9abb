// Stand-in for the Livet MVVM library: the XAML actions and trigger of the views
// (LivetCallMethodAction, InteractionMessageTrigger and the window, transition, confirmation and save-file actions).
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using Livet.Messaging;
using Livet.Messaging.IO;
using Livet.Messaging.Windows;
using Interactivity = System.Windows.Interactivity;

[assembly: XmlnsDefinition("http://schemas.livet-mvvm.net/2011/wpf", "Livet.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.livet-mvvm.net/2011/wpf", "Livet.Behaviors.Messaging")]
[assembly: XmlnsDefinition("http://schemas.livet-mvvm.net/2011/wpf", "Livet.Messaging")]
[assembly: XmlnsDefinition("http://schemas.livet-mvvm.net/2011/wpf", "Livet.Messaging.IO")]
[assembly: XmlnsDefinition("http://schemas.livet-mvvm.net/2011/wpf", "Livet.Messaging.Windows")]

namespace Livet.Behaviors
{
    /// <summary>Calls the public method MethodName, which takes no argument, of MethodTarget.</summary>
    public class LivetCallMethodAction : Interactivity.TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty MethodTargetProperty =
            DependencyProperty.Register("MethodTarget", typeof(object), typeof(LivetCallMethodAction));

        public object MethodTarget
        {
            get { return GetValue(MethodTargetProperty); }
            set { SetValue(MethodTargetProperty, value); }
        }

        public string MethodName { get; set; }

        protected override void Invoke(object parameter)
        {
            var target = MethodTarget;
            target.GetType().GetMethod(MethodName, Type.EmptyTypes).Invoke(target, null);
        }
    }
}

namespace Livet.Behaviors.Messaging
{
    /// <summary>Invokes its actions with every message raised on Messenger whose key is MessageKey.</summary>
    public class InteractionMessageTrigger : Interactivity.TriggerBase
    {
        public static readonly DependencyProperty MessengerProperty =
            DependencyProperty.Register("Messenger", typeof(InteractionMessenger), typeof(InteractionMessageTrigger),
            new PropertyMetadata(null, MessengerChanged));

        public InteractionMessenger Messenger
        {
            get { return (InteractionMessenger)GetValue(MessengerProperty); }
            set { SetValue(MessengerProperty, value); }
        }

        public string MessageKey { get; set; }

        private static void MessengerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (InteractionMessageTrigger)d;
            if (e.OldValue != null)
            {
                ((InteractionMessenger)e.OldValue).Raised -= trigger.MessageRaised;
            }
            if (e.NewValue != null)
            {
                ((InteractionMessenger)e.NewValue).Raised += trigger.MessageRaised;
            }
        }

        private void MessageRaised(object sender, InteractionMessageRaisedEventArgs e)
        {
            if (e.Message.MessageKey != MessageKey)
            {
                return;
            }
            InvokeActions(e.Message);
        }
    }

    /// <summary>
    /// A message written in the view, for an action fired by an event trigger rather than by a view model.
    /// After the action, CallbackCommand is executed with the message, its Response filled in.
    /// </summary>
    [ContentProperty("Message")]
    public class DirectInteractionMessage : Freezable
    {
        public static readonly DependencyProperty CallbackCommandProperty =
            DependencyProperty.Register("CallbackCommand", typeof(ICommand), typeof(DirectInteractionMessage));

        public ICommand CallbackCommand
        {
            get { return (ICommand)GetValue(CallbackCommandProperty); }
            set { SetValue(CallbackCommandProperty, value); }
        }

        public InteractionMessage Message { get; set; }

        protected override Freezable CreateInstanceCore()
        {
            return new DirectInteractionMessage();
        }
    }

    /// <summary>Acts on the raised message, or on DirectInteractionMessage when one is set; other messages are ignored.</summary>
    [ContentProperty("DirectInteractionMessage")]
    public abstract class InteractionMessageAction<TMessage> : Interactivity.TriggerAction<FrameworkElement>
        where TMessage : InteractionMessage
    {
        public static readonly DependencyProperty DirectInteractionMessageProperty =
            DependencyProperty.Register("DirectInteractionMessage", typeof(DirectInteractionMessage), typeof(InteractionMessageAction<TMessage>));

        public DirectInteractionMessage DirectInteractionMessage
        {
            get { return (DirectInteractionMessage)GetValue(DirectInteractionMessageProperty); }
            set { SetValue(DirectInteractionMessageProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            var direct = DirectInteractionMessage;
            var message = (direct != null ? direct.Message : parameter) as TMessage;
            if (message == null)
            {
                return;
            }
            InvokeAction(message);
            if (direct != null && direct.CallbackCommand != null)
            {
                direct.CallbackCommand.Execute(message);
            }
        }

        protected abstract void InvokeAction(TMessage message);
    }

    /// <summary>Closes the window of the element (Close is the only window action).</summary>
    public class WindowInteractionMessageAction : InteractionMessageAction<WindowActionMessage>
    {
        protected override void InvokeAction(WindowActionMessage message)
        {
            Window.GetWindow(AssociatedObject).Close();
        }
    }

    /// <summary>
    /// Opens a new window of WindowType, owned by the element's window, with the message's ViewModel as DataContext,
    /// waits for it to close and puts its dialog result into Response.
    /// </summary>
    public class TransitionInteractionMessageAction : InteractionMessageAction<TransitionMessage>
    {
        public Type WindowType { get; set; }

        /// <summary>Modal, the only transition the views use.</summary>
        public TransitionMode Mode { get; set; }

        protected override void InvokeAction(TransitionMessage message)
        {
            var window = (Window)Activator.CreateInstance(WindowType);
            window.DataContext = message.ViewModel;
            window.Owner = Window.GetWindow(AssociatedObject);
            message.Response = window.ShowDialog();
        }
    }

    /// <summary>Shows the message in a message box; Response is true for OK or Yes.</summary>
    public class ConfirmationDialogInteractionMessageAction : InteractionMessageAction<ConfirmationMessage>
    {
        protected override void InvokeAction(ConfirmationMessage message)
        {
            var result = MessageBox.Show(Window.GetWindow(AssociatedObject), message.Text, message.Caption,
                (MessageBoxButton)message.Button, (MessageBoxImage)message.Image);
            message.Response = result == MessageBoxResult.OK || result == MessageBoxResult.Yes;
        }
    }

    /// <summary>Shows a save-file dialog; Response holds the chosen paths, or null when cancelled.</summary>
    public class SaveFileDialogInteractionMessageAction : InteractionMessageAction<SavingFileSelectionMessage>
    {
        protected override void InvokeAction(SavingFileSelectionMessage message)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = message.Title,
                Filter = message.Filter,
                FileName = message.FileName
            };
            message.Response = dialog.ShowDialog(Window.GetWindow(AssociatedObject)) == true ? dialog.FileNames : null;
        }
    }
}
