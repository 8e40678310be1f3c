using System.ComponentModel;
using PriceParser.Models;

namespace PriceParser.ViewModels
{
    public partial class ImportCSVWizardViewModel : INotifyPropertyChanged
    {

    }
}
