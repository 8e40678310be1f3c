// Compile stand-in for DevExpress WPF (DevExpress.Xpf.Core and DevExpress.Mvvm): only what this program calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.Xpf.Core
{
    /// <summary>A themed window: here a plain WPF window.</summary>
    public class ThemedWindow : Window
    {
    }

    /// <summary>A themed button: here a plain WPF button.</summary>
    public class SimpleButton : Button
    {
    }

    /// <summary>Keeps the theme name given to an element; no theme is applied.</summary>
    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeNameProperty =
            DependencyProperty.RegisterAttached("ThemeName", typeof(string), typeof(ThemeManager));

        public static void SetThemeName(DependencyObject element, string value) => element.SetValue(ThemeNameProperty, value);
    }

    /// <summary>A window that can be shown as a splash screen.</summary>
    public interface ISplashScreen
    {
        void Progress(double value);

        void CloseSplashScreen();

        void SetProgressState(bool isIndeterminate);
    }

    /// <summary>The splash-screen service. The stand-in shows none, so Close has nothing to close.</summary>
    public static class DXSplashScreen
    {
        public static void Close()
        {
        }
    }
}

namespace DevExpress.Mvvm
{
    /// <summary>A command that runs an action; it can always execute.</summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;

        public DelegateCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute();
    }
}
