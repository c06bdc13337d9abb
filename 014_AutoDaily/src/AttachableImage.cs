using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AutoDaily
{
    public class AttachableImage : Image
    {
		//These are my attached dependency property accessors
		public static ImageSource GetImageSource(FrameworkElement obj)
		{
			return (ImageSource)obj.GetValue(ImageSourceProperty);
		}

		public static void SetImageSource(FrameworkElement obj, ImageSource value)
		{
			obj.SetValue(ImageSourceProperty, value);
		}

		// This method will be called whenever our attached dependency property changes
		private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FrameworkElement element = d as FrameworkElement;
			if (element == null)
			{
				return;
			}

			// This line in a utility method I wrote that gets a child of a dependency object of a given type.
			var imgUIElementInstance = ViewHelper.GetChildren<AttachableImage>(d).FirstOrDefault();
 
			//If we didn't find the child image, we've attached to an element that doesn't have one
			if (imgUIElementInstance == null)
			{
				// The handler is added on every change made before the image exists, and removes
				// itself once it has found the image.
				RoutedEventHandler onLoaded = null;
				onLoaded = (sender, e2) =>
				{
					//Try to find it again when the element goes through a layout cycle
					imgUIElementInstance = ViewHelper.GetChildren<AttachableImage>(d).FirstOrDefault();
					if (imgUIElementInstance == null)
					{
						return;
					}

					element.Loaded -= onLoaded;
					// Uses the current property value, so a change made since this handler was
					// added is not undone.
					imgUIElementInstance.Source = GetImageSource(element);
				};
				element.Loaded += onLoaded;

				return;
			}
			else
			{
				// Only the first AttachableImage found in the visual tree receives the source.
				imgUIElementInstance.Source = GetImageSource((FrameworkElement)d); 
			}
		}

		/// <summary>
		/// Attached property that forwards an image source to the first AttachableImage inside the
		/// element it is set on, such as a templated control.
		/// </summary>
		public static readonly DependencyProperty ImageSourceProperty =
			DependencyProperty.RegisterAttached("ImageSource", typeof(ImageSource), typeof(AttachableImage),
			new FrameworkPropertyMetadata(
				null,
				FrameworkPropertyMetadataOptions.None,
				new PropertyChangedCallback(OnSourceChanged), //Bind a callback method that will be called whenever the property changes
				null));
    }
}
