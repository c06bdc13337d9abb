// Stand-in for Blend interactivity (System.Windows.Interactivity): TriggerBase, EventTrigger, TriggerAction and Behavior.
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Freezable, IAttachable
    {
        // A dependency property, so the actions get the trigger as inheritance context and their bindings see the DataContext.
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        protected TriggerBase()
        {
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions
        {
            get { return (TriggerActionCollection)GetValue(ActionsPropertyKey.DependencyProperty); }
        }

        protected DependencyObject AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
            {
                action.CallInvoke(parameter);
            }
        }

        void IAttachable.Attach(DependencyObject obj)
        {
            AssociatedObject = obj;
            ((IAttachable)Actions).Attach(obj);
            OnAttached();
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>Invokes its actions, with the event's arguments, when the element raises the event named EventName.</summary>
    public class EventTrigger : TriggerBase
    {
        public string EventName { get; set; }

        /// <summary>
        /// With EventName unset, GetEvent throws here, whereas Blend's EventTrigger defaults to
        /// Loaded. Only the element's own events are found, since there is no SourceObject.
        /// </summary>
        protected override void OnAttached()
        {
            var eventInfo = AssociatedObject.GetType().GetEvent(EventName);
            eventInfo.AddEventHandler(AssociatedObject, Delegate.CreateDelegate(eventInfo.EventHandlerType, this,
                typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.Instance | BindingFlags.NonPublic)));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }

    public abstract class TriggerAction : Freezable, IAttachable
    {
        protected DependencyObject AssociatedObject { get; private set; }

        protected abstract void Invoke(object parameter);

        /// <summary>
        /// No IsEnabled check: every action runs here, whereas Blend skips disabled actions.
        /// </summary>
        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        void IAttachable.Attach(DependencyObject obj)
        {
            AssociatedObject = obj;
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    public abstract class Behavior : Freezable, IAttachable
    {
        protected DependencyObject AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        // Overridden by the behaviors of 014; nothing detaches a behavior, so it is not called.
        protected virtual void OnDetaching()
        {
        }

        void IAttachable.Attach(DependencyObject obj)
        {
            AssociatedObject = obj;
            OnAttached();
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
