/*
 * A borderless, transparent splash window that the user can drag with the left mouse button.
 * CloseSplashScreen starts the board storyboard, which fades LayoutRoot from opaque to invisible
 * over 0.3 seconds, and OnAnimationCompleted then unhooks itself and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace PriceParser.Views;

/// <summary>
/// Interaction logic for PleaseWaitScreen.xaml
/// </summary>
public partial class PleaseWaitScreen : Window, DevExpress.Xpf.Core.ISplashScreen
{
    /// <summary>
    /// The fade-out storyboard, kept in the window's resources under the key "board".
    /// </summary>
    private System.Windows.Media.Animation.Storyboard board => (System.Windows.Media.Animation.Storyboard)Resources["board"];

    public PleaseWaitScreen()
    {
        InitializeComponent();
        board.Completed += OnAnimationCompleted;
    }

    public void Progress(double value)
    {
    }

    public void CloseSplashScreen()
    {
        board.Begin(this);
    }

    /// <summary>
    /// Shows a text on the screen; callable from any thread.
    /// </summary>
    public void SetInfoText(string text)
    {
        Dispatcher.Invoke(() => InfoText.Text = text);
    }

    public void SetProgressState(bool isIndeterminate)
    {
    }

    private void OnAnimationCompleted(object sender, EventArgs e)
    {
        board.Completed -= OnAnimationCompleted;
        Close();
    }

    private void splashWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonDown(e);
        DragMove();
    }
}
