using System.ComponentModel;

namespace PriceParser.ViewModels
{
    public partial class ImportCSVWizardViewModel : INotifyPropertyChanged
    {

    }
}
