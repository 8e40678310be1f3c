/*
 * Holds the top and bottom message texts and a progress value for an auto-process display. The
 * parameterless constructor sets empty texts and 0, so no property starts as null.
 */
namespace PriceParser.Helpers
{
    public class SetAutoProcess
    {
        public SetAutoProcess(string messageTop, string messageBottom, int progressBar)
        {
            MessageTop = messageTop;
            MessageBottom = messageBottom;
            ProgressBar = progressBar;
        }
        public SetAutoProcess() 
        { 
            MessageTop = "";
            MessageBottom = "";
            ProgressBar = 0;
        }

        public string MessageTop { get; set; }
        public string MessageBottom { get; set; }
        public int ProgressBar { get; set; }    
    }
}
