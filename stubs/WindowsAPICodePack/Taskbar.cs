// Compile stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Taskbar): only what this program uses.
namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public enum TaskbarProgressBarState
    {
        NoProgress,
        Normal,
        Error,
        Paused,
    }

    /// <summary>The taskbar button's progress. The stand-in has no taskbar: IsPlatformSupported is false.</summary>
    public class TaskbarManager
    {
        public static bool IsPlatformSupported => false;

        public static TaskbarManager Instance { get; } = new TaskbarManager();

        public void SetProgressState(TaskbarProgressBarState state)
        {
        }

        public void SetProgressValue(int currentValue, int maximumValue)
        {
        }
    }
}
