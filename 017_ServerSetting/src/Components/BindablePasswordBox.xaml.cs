/*
 * Wraps a PasswordBox so its text can be bound through the Password dependency property, which
 * binds two-way and updates the source on every change. Typed text flows from the inner box into
 * Password, a bound value flows back through the property-changed callback, and
 * _isPasswordChanging stops the two directions from feeding each other in a loop.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ServerSetting.Components {
	public partial class BindablePasswordBox: UserControl {
		private bool _isPasswordChanging = false;
		
		public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(BindablePasswordBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PasswordPropertyChanged) {
			BindsTwoWayByDefault = true, DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
		});
		
		private static void PasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if( d is BindablePasswordBox bindablePasswordBox )
				bindablePasswordBox.UpdatePassword();
		}
		
		public string Password {
			get {
				return (string)GetValue(PasswordProperty);
			}
			set {
				SetValue(PasswordProperty, value);
			}
		}

		public BindablePasswordBox() {
			InitializeComponent();
		}

		private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e) {
			_isPasswordChanging = true;
			Password = passwordBox.Password;
			// An empty box is drawn at half opacity.
			if( passwordBox.Password == "" ) {
				passwordBox.Opacity = 0.5;
			} else {
				passwordBox.Opacity = 1;
			}
			_isPasswordChanging = false;
		}
		
		private void UpdatePassword() {
			if( !_isPasswordChanging )
				passwordBox.Password = Password;
		}
	}
}
