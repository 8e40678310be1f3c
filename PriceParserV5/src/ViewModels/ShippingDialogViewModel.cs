/*
 * Carries a Shipping object and a currency symbol to the shipping dialog for binding; the
 * properties are plain auto-properties, so RaisePropertyChanged must be called by hand after
 * changing them.
 */
using PriceParser.Model;
using System.ComponentModel;

namespace PriceParser.ViewModels
{
    public class ShippingDialogViewModel : INotifyPropertyChanged
    {
        public Shipping Shipping { get; set; }
        public string CurrencySymbol { get; set; }

        public ShippingDialogViewModel(Shipping shipping,string currencySymbol)
        {
            Shipping = shipping;
            CurrencySymbol = currencySymbol;
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler? handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
