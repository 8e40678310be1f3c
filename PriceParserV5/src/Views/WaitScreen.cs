/*
 * Shows a themed progress window for a long job. Worker code may call Progress and the SetInfo and
 * Enable methods from any thread, and each one re-invokes itself on the window's dispatcher before
 * it touches a control. Cancel signals the CancellationTokenSource handed in at construction and
 * closes at once, and OK, which starts disabled, just closes. CloseSplashScreen instead fades
 * LayoutRoot out over 0.3 seconds and closes when the storyboard completes.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core;

namespace PriceParser.Views;

/// <summary>
/// Interaction logic for WaitScreen.xaml
/// </summary>
public partial class WaitScreen : ThemedWindow, DevExpress.Xpf.Core.ISplashScreen
{
    /// <summary>
    /// The caller's token source; ButtonCancle_Click is the only place it is used.
    /// </summary>
    private CancellationTokenSource CTS;

    /// <summary>
    /// The fade-out storyboard, kept in the window's resources under the key "board".
    /// </summary>
    private System.Windows.Media.Animation.Storyboard board => (System.Windows.Media.Animation.Storyboard)Resources["board"];

    public WaitScreen(ref CancellationTokenSource cts)
    {
        try
        {
            // Any failure to apply the saved theme is swallowed, so construction goes on with the
            // default theme.
            ThemeManager.SetThemeName(this, PriceParserV5.Settings.Default.Theme);
        }
        catch { }
        InitializeComponent();
        ButtonOk.IsEnabled = false;
        CTS = cts;
        board.Completed += OnAnimationCompleted;
        ProgressBar.EditValue = 0;
    }

    public void Progress(double value)
    {
        // Dispatcher.Invoke blocks the calling thread until the UI thread has applied the value,
        // so updates arrive in call order.
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(new Action(() => { Progress(value); }));
            return;
        }
        ProgressBar.EditValue = value;
        // Forces a synchronous layout pass so the bar shows the new value at once.
        ProgressBar.UpdateLayout();
    }

    public void CloseSplashScreen()
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(new Action(() => { CloseSplashScreen(); }));
            return;
        }
        board.Begin(this);
    }

    public void EnableOkButton(bool enabled)
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(new Action(() => { EnableOkButton(enabled); }));
            return;
        }
        ButtonOk.IsEnabled = enabled;
    }

    
    public void EnableCancleButton(bool enabled)
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(new Action(() => { EnableCancleButton(enabled); }));
            return;
        }
        ButtonCancle.IsEnabled = enabled;
    }

    public void SetInfoTop(string text)
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(new Action(() => { SetInfoTop(text); }));
            return;
        }
        InfoTop.Text = text;
    }

    public void SetInfoMiddle(string text)
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(new Action(() => { SetInfoMiddle(text); }));
            return;
        }
        InfoMiddle.Text = text;
    }

    public void SetInfoBottom(string text)
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(new Action(() => { SetInfoBottom(text); }));
            return;
        }
        InfoBottom.Text = text;
    }

    private void ButtonCancle_Click(object sender, RoutedEventArgs e)
    {
        // Cancel is signalled before the window closes, so code watching the token sees the
        // request even after the window is gone.
        CTS.Cancel();
        Close();
    }

    private void ButtonOk_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void OnAnimationCompleted(object? sender, EventArgs e)
    {
        // Unhooking before Close keeps the handler from firing again if the storyboard is begun a
        // second time.
        board.Completed -= OnAnimationCompleted;
        Close();
    }

    private void splashWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonDown(e);
        DragMove();
    }

    public void SetProgressState(bool isIndeterminate)
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(new Action(() => { SetProgressState(isIndeterminate); }));
            return;
        }
    }
}
