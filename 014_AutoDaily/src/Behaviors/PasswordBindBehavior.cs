/*
 * Makes a PasswordBox's text bindable by mirroring it in the Password dependency property. On
 * attach the behavior copies the property into the box, and from then on copies every
 * PasswordChanged back into the property. The change callback is empty, so after attach values
 * only flow from the box to the bound source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using AutoDaily;

namespace AutoDaily.Behaviors
{
    public class PasswordBindBehavior : Behavior<PasswordBox>
    {
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(PasswordBindBehavior),
            new PropertyMetadata(null, PropertyChanged));

        public string Password
        {
            get
            {
                return (string)GetValue(PasswordProperty);
            }
            set
            {
                SetValue(PasswordProperty, value);
            }
        }

        private static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Setting Password on the box just below raises PasswordChanged, which writes the same
            // value back into the property.
            this.AssociatedObject.PasswordChanged += PasswordChanged;
            
            if (this.AssociatedObject != null)
            {
                this.AssociatedObject.Password = (string)GetValue(PasswordProperty);
            }
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.PasswordChanged -= PasswordChanged;
            base.OnDetaching();
        }

        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            SetValue(PasswordProperty, ((PasswordBox)sender).Password);
        }
    }
}
