// Stand-in for the maker's licence/subscription service, which cannot be reached from here. It
// always answers that there is no valid subscription, so the program runs in its trial.
using PriceParser.Model;

namespace BelnoTo.Licensing
{
    public static class StripeManager
    {
        /// <summary>The customer's subscription: none is ever found.</summary>
        public static object GetSubscriptionForCustomer(string customerCode) => null;

        /// <summary>The licence data of a correct, active subscription: there is none.</summary>
        public static LicenseData CorrectAndActiveSubscription(object subscription) => null;
    }
}
