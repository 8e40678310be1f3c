/*
 * Carries three message texts, a progress value and flags for an OK and a cancel button, all set
 * through the constructors or the public setters.
 */
namespace PriceParser.Helpers
{
    public class SetWaitScreen
    {
        public string MessageTop { get; set; } 
        public string MessageBottom { get; set; }
        public string MessageMiddle { get; set; }
        public int ProgressBar { get; set; }
        public bool OKButton { get; set; }
        public bool CancleButton { get; set;}

        public SetWaitScreen(string messageTop, string messageBottom , string messageMiddle, int progressBar, bool oKButton, bool cancleButton) 
        {
            MessageTop = messageTop;
            MessageBottom = messageBottom;
            MessageMiddle = messageMiddle;
            ProgressBar = progressBar;
            OKButton = oKButton;
            CancleButton = cancleButton;
        }
        /// <summary>
        /// Defaults are empty texts, progress 0 and both button flags false, so no text property
        /// starts as null.
        /// </summary>
        public SetWaitScreen() 
        {
            MessageTop = "";
            MessageBottom = "";
            MessageMiddle = "";
            ProgressBar = 0; 
            OKButton = false;
            CancleButton = false;
        }
    }
}
