/*
 * Contract for a view that can close its own window.
 */
using System.Windows;

namespace AutoDaily.Views
{
    public interface IView
    {
        void CloseWindow();
    }
}
