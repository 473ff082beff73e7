// STAND-IN for MahApps.Metro's ProgressRing (MahApps.Metro is not served here), written from its callers:
// a busy indicator that runs and shows while IsActive is true and is collapsed otherwise.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Derives from ProgressBar in this stub; MahApps' ProgressRing derives from Control.
    /// </summary>
    public class ProgressRing : ProgressBar
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(ProgressRing), new PropertyMetadata(true, (d, e) => ((ProgressRing)d).ShowActive()));

        public ProgressRing()
        {
            MinWidth = 40;
            MinHeight = 8;
            ShowActive();
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        private void ShowActive()
        {
            IsIndeterminate = IsActive;
            Visibility = IsActive ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
