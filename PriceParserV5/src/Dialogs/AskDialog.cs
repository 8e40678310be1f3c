using System.Windows;
using System.Windows.Controls;

namespace PriceParser
{
    /// <summary>
    /// Asks the user one question; Answer holds the text entered when the dialog is confirmed.
    /// </summary>
    public class AskDialog : Window
    {
        private readonly TextBox answerBox = new TextBox { Margin = new Thickness(0, 5, 0, 10) };

        public AskDialog(string title, string message)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var ok = new Button { Content = "OK", Width = 80, IsDefault = true };
            ok.Click += (s, e) => DialogResult = true;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(new Button { Content = "Abbrechen", Width = 80, IsCancel = true, Margin = new Thickness(5, 0, 0, 0) });
            var panel = new StackPanel { Margin = new Thickness(10), MinWidth = 300 };
            panel.Children.Add(new TextBlock { Text = message });
            panel.Children.Add(answerBox);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public string Answer => answerBox.Text;
    }

    /// <summary>
    /// Asks for the name under which a profile is saved.
    /// </summary>
    public class AskNameDialog : AskDialog
    {
        public AskNameDialog() : base("Profil speichern", "Name des Profils:") { }

        public string ProfileName => Answer;
    }

    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public class AboutDialog : Window
    {
        public AboutDialog()
        {
            Title = "PRICEPARSER";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = new TextBlock { Margin = new Thickness(20), Text = "PRICEPARSER " + typeof(AboutDialog).Assembly.GetName().Version };
        }
    }
}
