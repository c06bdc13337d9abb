/*
 * Holds an administrator password, starting as an empty string, and an initial-configuration flag
 * as a Livet view model. Each setter returns early when the value is unchanged, so a
 * property-changed notification is raised only for a real change.
 */
using System;
using Livet;

namespace Gardalix.AdminSettings
{
	public class AdminPasswordSettings : Livet.ViewModel
	{
		private String _Password = "";
		public String Password
		{
			get
			{
				return _Password;
			}
			set
			{
				if (_Password == value)
					return;
				_Password = value;
				this.RaisePropertyChanged("Password");
			}
		}
		private bool _InitiallyConfigured;
		public bool InitiallyConfigured
		{
			get
			{
				return _InitiallyConfigured;
			}
			set
			{
				if (_InitiallyConfigured == value)
					return;
				_InitiallyConfigured = value;
				this.RaisePropertyChanged("InitiallyConfigured");
			}
		}
	}
}
