// Stand-in for Blend interactivity (System.Windows.Interactivity): the attached Interaction.Triggers and
// Interaction.Behaviors collections, triggers, trigger actions and behaviors, as this repository uses them.
using System.Collections.Specialized;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    internal interface IAttachable
    {
        void Attach(DependencyObject obj);
    }

    public static class Interaction
    {
        // Registered under other names than the CLR getters, so XAML always goes through GetTriggers/GetBehaviors,
        // which create the collection and attach it to the element.
        private static readonly DependencyProperty ShadowTriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        private static readonly DependencyProperty ShadowBehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            return GetCollection<TriggerCollection>(obj, ShadowTriggersProperty);
        }

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            return GetCollection<BehaviorCollection>(obj, ShadowBehaviorsProperty);
        }

        private static T GetCollection<T>(DependencyObject obj, DependencyProperty property) where T : Freezable, IAttachable, new()
        {
            var collection = (T)obj.GetValue(property);
            if (collection == null)
            {
                collection = new T();
                obj.SetValue(property, collection);
                collection.Attach(obj);
            }
            return collection;
        }
    }

    /// <summary>Items are attached to the collection's element, also when they are added after it.</summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachable where T : DependencyObject
    {
        private DependencyObject _associatedObject;

        protected AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        void IAttachable.Attach(DependencyObject obj)
        {
            _associatedObject = obj;
            foreach (IAttachable item in this)
            {
                item.Attach(obj);
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_associatedObject == null)
            {
                return;
            }
            // Removed items stay attached here, whereas Blend's collection detaches them.
            if (e.NewItems != null)
            {
                foreach (IAttachable item in e.NewItems)
                {
                    item.Attach(_associatedObject);
                }
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public class TriggerCollection : AttachableCollection<TriggerBase>
    {
    }

    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
    }

    public class BehaviorCollection : AttachableCollection<Behavior>
    {
    }
}
