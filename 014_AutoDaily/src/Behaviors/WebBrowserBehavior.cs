/*
 * Lets a WPF WebBrowser take its address and its script-error silencing from bindings. The
 * behavior attaches to any FrameworkElement but acts only on a WebBrowser. BindableSource is
 * parsed into a Uri and assigned to Source, and ScriptErrorsSuppressed is pushed to the underlying
 * COM browser through reflection. Both change callbacks reach the browser through
 * AssociatedObject, so values set before attachment are applied by OnAttached, which also wires
 * the Back and Forward commands and applies the silent flag again once the control has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Reflection;
using log4net;
using AutoDaily;

namespace AutoDaily.Behaviors
{
    public class WebBrowserBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Defaults to about:blank. The change callback does not run for the default value, so
        /// OnAttached sets the initial source itself.
        /// </summary>
        public static readonly DependencyProperty BindableSourceProperty =
            DependencyProperty.Register("BindableSource", typeof(string), typeof(WebBrowserBehavior),
            new UIPropertyMetadata("about:blank", BindableSourcePropertyChanged));

        public static readonly DependencyProperty ScriptErrorsSuppressedProperty =
            DependencyProperty.Register("ScriptErrorsSuppressed", typeof(bool), typeof(WebBrowserBehavior),
            new FrameworkPropertyMetadata(false, ScriptErrorsSuppressedChanged));

        public string BindableSource
        {
            get
            {
                return (string)GetValue(BindableSourceProperty);
            }
            set
            {
                SetValue(BindableSourceProperty, value);
            }
        }

        public bool ScriptErrorsSuppressed
        {
            get
            {
                return (bool)GetValue(ScriptErrorsSuppressedProperty);
            }
            set
            {
                SetValue(ScriptErrorsSuppressedProperty, value);
            }
        }

        private static void BindableSourcePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            var browserBehavior = o as WebBrowserBehavior;
            if (browserBehavior == null)
            {
                return;
            }

            var webBrowser = browserBehavior.AssociatedObject as WebBrowser;
            if (webBrowser == null)
            {
                return;
            }
 
            // A null or empty string clears Source. Text that is not an absolute URI, such as
            // index.html, throws while being parsed; the exception is logged and the browser keeps
            // its current page.
            string uri = args.NewValue as string;
            try
            {
                webBrowser.Source = string.IsNullOrEmpty(uri) ? null : new Uri(uri);
            }
            catch (ArgumentException ex)
            {
                AutoDailyLogger.Log.Error(ex.ToString());
            }
            catch (UriFormatException ex)
            {
                AutoDailyLogger.Log.Error(ex.ToString());
            }
        }

        private static void ScriptErrorsSuppressedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var browserBehavior = o as WebBrowserBehavior;
            if (browserBehavior == null)
            {
                return;
            }

            var webBrowser = browserBehavior.AssociatedObject as WebBrowser;
            if (webBrowser == null)
            {
                return;
            }

            ScriptErrorsSuppress(webBrowser, (bool)e.NewValue);
        }

        private static void ScriptErrorsSuppress(WebBrowser webBrowser, bool suppress)
        {
            // AxIWebBrowser2 is a non-public WebBrowser property holding the COM browser object.
            // If the property is missing or the object has not been created yet, the call does
            // nothing.
            PropertyInfo fiComWebBrowser = typeof(WebBrowser).GetProperty("AxIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
            {
                return;
            }

            object objComWebBrowser = fiComWebBrowser.GetValue(webBrowser, null);
            if (objComWebBrowser == null)
            {
                return;
            }

            // Silent is set by late binding on the COM object; true stops the browser from showing
            // script error dialogs.
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { suppress });
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Unlike the change callbacks, this code assumes the element is a WebBrowser; the
            // command lambdas below capture it.
            var webBrowser = this.AssociatedObject as WebBrowser;

            this.AssociatedObject.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack,
                (target, e) => webBrowser.GoBack(),
                (target, e) => e.CanExecute = webBrowser.IsLoaded && webBrowser.CanGoBack));
            this.AssociatedObject.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward,
                (target, e) => webBrowser.GoForward(),
                (target, e) => e.CanExecute = webBrowser.IsLoaded && webBrowser.CanGoForward));

            try
            {
                // Applies a BindableSource set before attachment, which the callback ignored
                // because there was no AssociatedObject yet. Only UriFormatException is caught
                // here, while the change callback also catches ArgumentException.
                webBrowser.Source = String.IsNullOrEmpty(BindableSource) ? null : new Uri(BindableSource);
            }
            catch (UriFormatException ex)
            {
                AutoDailyLogger.Log.Error(ex.ToString());
            }
            // Applied now in case the COM browser already exists.
            ScriptErrorsSuppress(webBrowser, ScriptErrorsSuppressed);
            // The COM browser exists only once the control is loaded, so the current value is applied again then.
            webBrowser.Loaded += (sender, e) => ScriptErrorsSuppress(webBrowser, ScriptErrorsSuppressed);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
