/*
 * Compares each product's own Amazon offer with competing offers and works out a new price for it.
 * StartParsing runs AskAmazonSpApi on a background task. That method walks the shared product
 * collection in windows of 20, sends one batched listing-offers request per window, and hands each
 * result to HandleResponseOfItemOffersBatch. The handler maps each response back to a product by
 * SKU and reads the own price and shipping, falling back to a per-ASIN GetPricing call when the
 * own offer is missing from a list of 20 or more offers; it then applies the sole-seller rules or
 * picks a competing offer through the FBA, delivery-time and rating filters and sets NewPrice and
 * Synchronize from it. Results are written straight onto the Product objects, and progress goes
 * out through ChangeProcentEvent as steps of 20 followed by a negative status code.
 */
using System.Collections.ObjectModel;
using System.Text;
using FikaAmazonAPI;
using FikaAmazonAPI.AmazonSpApiSDK.Models.ProductPricing;
using FikaAmazonAPI.Parameter.ProductPricing;
using FikaAmazonAPI.Utils.Constants;
using PriceParser.Helpers;
using PriceParser.Model;

namespace PriceParser.Parser;

/// <summary>
/// One instance serves one run; it changes the Product objects of the collection it is given in
/// place, from a background thread.
/// </summary>
public class AmazonSpApiCompareProducts
{
    /// <summary>
    /// Handler shape for ChangeProcentEvent; the args carry either a step of 20 from each window
    /// pass or a final status of -1, -2 or -3 from AskAmazonSpApi.
    /// </summary>
    public delegate void ChangeProcentHandler(object sender, ChangeProcentEventArgs cpea);

    public delegate void ChangeProgressHandler(object sender, ChangeProgressEventArgs cpea);

    public delegate void FinishProcentHandler(object sender, ChangeProcentEventArgs cpea);

    private readonly AmazonConnection _amazonConnection;
    private readonly ObservableCollection<Product> _products;
    /// <summary>
    /// Labels of the rating bands enabled in the project settings, filled in the constructor in
    /// fixed order from 98-100% down to Just Launched.
    /// </summary>
    private readonly List<string> _globalPositivFeedbackRatings;
    /// <summary>
    /// Labels of the delivery-time bands enabled in the project settings, filled in the constructor
    /// from the shortest band to the longest.
    /// </summary>
    private readonly List<string> _globalShippingTimeTypes;
    private readonly StringBuilder _loggingSb;
    private readonly string _openProjectPath;
    /// <summary>
    /// Margin kept as text; CalculatePriceDifference parses it with decimal.Parse only when a
    /// product-specific margin type is neither %, € nor $.
    /// </summary>
    private readonly string _priceDifference;
    private readonly ProjectSettings _projectSettings;
    private readonly Shipping _shipping;
    /// <summary>
    /// StopParsing cancels it, and AskAmazonSpApi polls it at the start of each window.
    /// </summary>
    private readonly CancellationTokenSource _tokenSource;
    /// <summary>
    /// Collects every SKU-to-response mapping made in HandleResponseOfItemOffersBatch; it is not
    /// cleared in this class, so it grows over all windows of a run.
    /// </summary>
    private List<MappingProductResponse> _mappingProductResponseList;
    /// <summary>
    /// Time of the last GetPricing call. It starts at DateTime.MinValue, so the first call does not
    /// wait, and later calls are spaced at least 2.1 seconds apart.
    /// </summary>
    private DateTime _lastProductPricingGetPricing;

    /// <summary>
    /// Set to true by the watcher task in StartParsing once the parsing task has ended, whether it
    /// finished normally or threw.
    /// </summary>
    public bool ParsingFinished { get; set; }

    public AmazonSpApiCompareProducts(ProjectSettings projectSettings, Shipping shipping, string priceDifference,
        ObservableCollection<Product> products, string openProjectPath, AmazonConnection amazonConnection)
    {
        _amazonConnection = amazonConnection;
        _mappingProductResponseList = new List<MappingProductResponse>();
        try
        {
            _openProjectPath = openProjectPath;
            _priceDifference = priceDifference;
            _projectSettings = projectSettings;
            _shipping = shipping;

            // Bands are added in fixed order from shortest to longest, one label for each enabled
            // project flag.
            _globalShippingTimeTypes = new List<string>();
            if (_projectSettings.ConsiderDeliveryTime0To2)
                _globalShippingTimeTypes.Add("0-2 days");
            if (_projectSettings.ConsiderDeliveryTime3To7)
                _globalShippingTimeTypes.Add("3-7 days");
            if (_projectSettings.ConsiderDeliveryTime8To13)
                _globalShippingTimeTypes.Add("8-13 days");
            if (_projectSettings.ConsiderDeliveryTime14AndMore)
                _globalShippingTimeTypes.Add("14 or more days");

            _globalPositivFeedbackRatings = new List<string>();
            if (_projectSettings.ConsiderRating98To100)
                _globalPositivFeedbackRatings.Add("98-100%");
            if (_projectSettings.ConsiderRating95To97)
                _globalPositivFeedbackRatings.Add("95-97%");
            if (_projectSettings.ConsiderRating90To94)
                _globalPositivFeedbackRatings.Add("90-94%");
            if (_projectSettings.ConsiderRating80To89)
                _globalPositivFeedbackRatings.Add("80-89%");
            if (_projectSettings.ConsiderRating70To79)
                _globalPositivFeedbackRatings.Add("70-79%");
            if (_projectSettings.ConsiderRating69AndLess)
                _globalPositivFeedbackRatings.Add("Less than 70%");
            if (_projectSettings.ConsiderSellerJustLaunched)
                _globalPositivFeedbackRatings.Add("Just Launched");

            _loggingSb = new StringBuilder();
            _products = products;

            // Created once per instance. After StopParsing has cancelled it, a later
            // AskAmazonSpApi call on the same instance stops at its first check.
            _tokenSource = new CancellationTokenSource();
        }
        catch (Exception)
        {
            //ignore
        }
    }

    public event ChangeProcentHandler? ChangeProcentEvent;
    public event ChangeProgressHandler? ChangeProgressEvent;
    public event FinishProcentHandler? FinishProcentEvent;

    /// <summary>
    /// This only requests cancellation. The current window's request and response handling finish
    /// first, and the run then ends with status -2.
    /// </summary>
    public void StopParsing()
    {
        _tokenSource?.Cancel();
    }

    public void StartParsing(bool process)
    {
        // The token source is passed as the task state, not as a CancellationToken. Cancelling
        // therefore does not abort the task; AskAmazonSpApi polls IsCancellationRequested between
        // batches instead.
        var parsingTask = Task.Factory.StartNew(p => { AskAmazonSpApi(); }, _tokenSource);
        // A second task waits for the parsing task so that ParsingFinished is set after it ends;
        // the flag is set whether the wait returns normally or throws.
        Task.Factory.StartNew(() =>
        {
            try
            {
                Task.WaitAll(parsingTask);
            }
            catch (Exception)
            {
                ParsingFinished = true;
            }

            ParsingFinished = true;
        });
    }

    /// <summary>
    /// Processes the products in windows of 20, with i as the start of the current window; i moves
    /// on by 20 after every pass, so a retry is done by stepping i back by 20 first. Example with
    /// 45 products: windows start at 0, 20 and 40, and the last one holds 5 products.
    /// </summary>
    public void AskAmazonSpApi()
    {
        var cancel = false;
        var i = 0;
        var retryCount = 0;
        // The count is read again on each pass, so the loop follows the collection's current size.
        while (i < _products.Count)
        {
            try
            {
                #region query

                // Start time of this window, used below to make each successful window last at
                // least 2.3 seconds.
                var now = DateTime.Now;
                if (_tokenSource.IsCancellationRequested)
                    break;

                // One batch request holding a GET listing-offers query for each distinct SKU of
                // the window.
                var parameterGetListingOffers = new ParameterGetListingOffersBatchRequest
                {
                    ParameterGetListingOffers = new List<ListingOffersRequest>()
                };

                // Products of this window in order, including any SKU repeated within it; they go
                // to the response handler for its closing per-product check.
                var batchProducts = new List<Product>();
                for (var j = 0; j < 20; ++j)
                {
                    // The last window stops early when the collection runs out.
                    if (i + j >= _products.Count)
                        break;

                    batchProducts.Add(_products[i + j]);

                    // A Condition of exactly "Used" selects ItemCondition.Used; any other text,
                    // including null, selects New. The marketplace ID comes from the project
                    // setting.
                    var listingOffersRequestPerProduct = new ListingOffersRequest
                    {
                        HttpMethod = HttpMethodEnum.GET,
                        QueryParams = new ParameterGetListingOffers
                        {
                            SellerSKU = _products[i + j].cSellerSKU,
                            CustomerType = CustomerType.Consumer,
                            ItemCondition = _products[i + j].Condition == "Used"
                                ? ItemCondition.Used
                                : ItemCondition.New,
                            MarketplaceId = UseFullMethods.GetMarketplaceID(_projectSettings.Marketplace)
                        }
                    };

                    // A SKU that appears twice within the same 20 products is requested only once.
                    // The product is still added to batchProducts, so its price checks run twice.
                    if (!parameterGetListingOffers.ParameterGetListingOffers.Any(prod =>
                            prod.QueryParams.SellerSKU == _products[i + j].cSellerSKU))
                        parameterGetListingOffers.ParameterGetListingOffers.Add(listingOffersRequestPerProduct);
                }

                try
                {
                    // One batch call covers up to 20 SKUs. Any exception from it or from the
                    // response handling lands in the catch below.
                    var payloadBatchOffer = _amazonConnection.ProductPricing.GetListingOffersBatch(parameterGetListingOffers);
                    // i is passed as the window start so the handler searches the same 20
                    // positions of _products for each returned SKU.
                    HandleResponseOfItemOffersBatch(payloadBatchOffer, i, batchProducts);

                    #endregion

                    // Waits in 500 ms steps until 2.3 seconds have passed since now. Time spent in
                    // the handler, including its GetPricing calls, counts toward this. Example: if
                    // handling ends after 1.0 s, the checks at about 1.5, 2.0 and 2.5 s leave the
                    // loop after the last one.
                    var delta = DateTime.Now - now;
                    while (delta < new TimeSpan(0, 0, 0, 2, 300))
                    {
                        Thread.Sleep(500);
                        delta = DateTime.Now - now;
                    }

                    Console.WriteLine(i.ToString());
                    // A successful window resets the counter, so each window gets its own three
                    // retries.
                    retryCount = 0;
                }
                catch (Exception ex)
                {
                    // An error message other than InvalidInput steps i back by 20, so the += 20
                    // below repeats the same window, up to three times; on the fourth failure the
                    // counter resets and the window is skipped. InvalidInput skips the window at
                    // once. Example: a window at i=40 that fails twice and then succeeds is sent
                    // three times.
                    if (ex.Message != "InvalidInput")
                        if (retryCount < 3)
                        {
                            i -= 20;
                            retryCount++;
                        }
                        else
                        {
                            retryCount = 0;
                        }

                    // A token error ends the whole run, and cancel turns the final status into -3
                    // instead of -2 or -1.
                    if (ex.Message == "Error getting LWA Access Token")
                    {
                        Logging.WriteLog(ex, 2, _openProjectPath,
                            "Fehler beim Abrufen der Produktdaten für den Vergleich", "Error getting LWA Access Token");
                        cancel = true;
                        break;
                    }

                    // Every other failure, retried or not, waits 5 seconds before the loop moves
                    // on.
                    Thread.Sleep(5000);
                    Logging.WriteLog(ex, 2, _openProjectPath, "Fehler beim Abrufen der Produktdaten für den Vergleich",
                        "i: " + i);
                }
            }
            catch (Exception ex)
            {
                // Errors outside the service call, such as building the request, are logged, and
                // that window is skipped without retry.
                Logging.WriteLog(ex, 2, _openProjectPath, "Fehler beim Abrufen der Produktdaten für den Vergleich",
                    "i: " + i);
            }

            // Sent once per pass, so a retried window reports 20 on each attempt and the last
            // partial window also reports 20. A break for cancellation or the token error skips
            // it.
            ChangeProcentEvent?.Invoke(this, new ChangeProcentEventArgs(20));

            i += 20;
        }

        // Final status after the loop: -3 for the token error, -2 when cancelled, -1 when every
        // window was passed.
        if (cancel)
            ChangeProcentEvent?.Invoke(this, new ChangeProcentEventArgs(-3));
        else if (_tokenSource.IsCancellationRequested)
            ChangeProcentEvent?.Invoke(this, new ChangeProcentEventArgs(-2));
        else
            ChangeProcentEvent?.Invoke(this, new ChangeProcentEventArgs(-1));
    }

    /// <summary>
    /// Runs after all responses of a window are handled, and only on products with ProductDetails
    /// that are not yet marked for sync, so it cannot replace a price set earlier in the window. It
    /// either fixes the price at MinPrice or lifts a too-low price to MinPrice.
    /// </summary>
    private void EveryProductNeedsToCheck(Product product)
    {
        if (product.ProductDetails != null && !product.Synchronize)
        {
            var pd = product.ProductDetails;
            // If Min, Max and Middle are all equal, or Min equals Max and Middle is 0, the price
            // is fixed at MinPrice. Example: Min=Max=10 and Middle=0 with MyPrice 12 gives
            // NewPrice 10. A MinPrice of 0 means no limits are set, so nothing is fixed.
            if (pd.MinPrice != 0 &&
                ((pd.MinPrice == pd.MaxPrice && pd.MinPrice == pd.MiddlePrice && product.MyPrice != pd.MinPrice) ||
                (pd.MinPrice == pd.MaxPrice && pd.MiddlePrice == 0 && product.MyPrice != pd.MinPrice)))
            {
                product.NewPrice = pd.MinPrice;
                product.Synchronize = true;
            }
            else
            {
                // Raise-only floor: MyPrice 7.50 with MinPrice 8 gives NewPrice 8 and marks the
                // product for sync.
                if (product.MyPrice < product.ProductDetails.MinPrice)
                {
                    product.NewPrice = pd.MinPrice;
                    product.Synchronize = true;
                }
            }
        }
    }

    /// <summary>
    /// Handles one batch result. For each response with a payload it finds the product, reads the
    /// own price and shipping, then applies sole-seller rules or competitor-based pricing. products
    /// is the window list and is used only for the closing EveryProductNeedsToCheck pass.
    /// </summary>
    private void HandleResponseOfItemOffersBatch(GetBatchOffersResponse data, int batchStart, List<Product> products)
    {
        Thread.Sleep(200);
        foreach (var item in data.Responses)
        {
            // Cleared only when the GetPricing fallback returns a product with no offers; then no
            // price is worked out for this response.
            var calculatePrices = true;

            if (item.Body.Payload != null)
            {
                // One mapping per response. If the SKU matches several products in the window, the
                // same object is added to the list for each match and ends up holding the last
                // one.
                var mapping = new MappingProductResponse();

                // A response is matched against the same 20-item window that was sent, starting at
                // index batchStart. The comparison also accepts the SKU with its leading zeros removed,
                // because the payload SKU may come back without them.
                for (var i = batchStart; i < batchStart + 20; i++)
                {
                    if (i >= _products.Count)
                        break;

                    try
                    {
                        if (item.Body.Payload != null)
                            if (_products[i].cSellerSKU == item.Body.Payload.SKU ||
                                _products[i].cSellerSKU.TrimStart('0') == item.Body.Payload.SKU)
                            {
                                mapping.Product = _products[i];
                                mapping.ProductPricingOffersResponse = item;
                                _mappingProductResponseList.Add(mapping);
                            }
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                }

                // myOfferFound means an own offer of matching fulfilment type was in the payload;
                // enoughOffers means it held 20 or more offers; onlyMyOffers means no other
                // seller's offer was seen; ownPriceFound means MyPrice was set from the payload or
                // from GetPricing.
                var myOfferFound = false;
                var enoughOffers = false;
                var onlyMyOffers = true;
                var ownPriceFound = false;

                if (mapping.Product != null)
                {
                    if (item.Body.Payload != null)
                    {
                        // Only a list of 20 or more offers lets the GetPricing fallback below run
                        // when no own offer is found in it.
                        if (item.Body.Payload.Offers.Count >= 20)
                            enoughOffers = true;

                        foreach (var offerDetail in item.Body.Payload.Offers)
                        {
                            // onlyMyOffers stays true only when every returned offer belongs to
                            // this trader ID.
                            if (offerDetail.SellerId != _projectSettings.TraderID)
                                onlyMyOffers = false;

                            // An own offer counts only when its FBA flag is present and equals the
                            // product's FBA flag, so an own offer of the other fulfilment type
                            // does not set this product's price.
                            if (offerDetail.SellerId == _projectSettings.TraderID &&
                                mapping.Product.FBA == offerDetail.IsFulfilledByAmazon.GetValueOrDefault() &&
                                offerDetail.IsFulfilledByAmazon.HasValue)
                            {
                                // Shipping comes from the offer when ShippingAPIChecked is set.
                                // Otherwise the manual setting is used, and staggered shipping is
                                // assigned after standard, so it wins when both are checked. With
                                // neither manual option set, MyShipping keeps its earlier value.
                                if (_shipping.ShippingAPIChecked)
                                    mapping.Product.MyShipping = offerDetail.Shipping.Amount!.Value;
                                else
                                {
                                    if (_shipping.ShippingManuelChecked)
                                        if (_shipping.StandardShippingChecked)
                                            mapping.Product.MyShipping = _shipping.StandardShipping;

                                    if (_shipping.ShippingManuelChecked)
                                        if (_shipping.StaggeredShippingChecked)
                                            mapping.Product.MyShipping = _shipping.CalculateShipping(mapping.Product);
                                }

                                // The own listing price without shipping becomes MyPrice; with
                                // several matching own offers, the last one wins.
                                mapping.Product.MyPrice = offerDetail.ListingPrice.Amount!.Value;
                                ownPriceFound = true;
                                myOfferFound = true;
                                // BuyBox is only set to true in this class, never back to false.
                                if (offerDetail.IsBuyBoxWinner != null)
                                    if (offerDetail.IsBuyBoxWinner.Value)
                                        mapping.Product.BuyBox = true;
                            }
                        }
                    }

                    // Fallback when the own offer was not among 20 or more returned offers: the
                    // own price is fetched by ASIN through GetPricing.
                    if (!myOfferFound && enoughOffers)
                    {
                        var pricingParam = new ParameterGetPricing
                        {
                            Asins = new List<string>() { mapping.Product.Asin },
                            MarketplaceId = UseFullMethods.GetMarketplaceID(_projectSettings.Marketplace)
                        };

                        try
                        {
                            // Spacing shared by all products of the run: waits in 200 ms steps
                            // until 2.1 seconds have passed since the previous GetPricing call.
                            while (DateTime.Now - _lastProductPricingGetPricing < new TimeSpan(0,0,0,2,100))
                            {
                                Thread.Sleep(200);
                            }
                            
                            var result = _amazonConnection.ProductPricing.GetPricing(pricingParam);
                            // Stamped after the call returns, so the gap is measured from the end
                            // of one call to the start of the next.
                            _lastProductPricingGetPricing = DateTime.Now;
                            if (result.Count > 0)
                            {
                                // Only the first result and its first offer are read, and price
                                // and shipping are taken only when that offer's shipping amount is
                                // present.
                                if (result[0].Product.Offers != null)
                                    if (result[0].Product.Offers[0].BuyingPrice.Shipping.Amount.HasValue)
                                    {
                                        // Same shipping choice as for an offer in the batch
                                        // payload: the API value, or else standard, then staggered
                                        // shipping.
                                        if (_shipping.ShippingAPIChecked)
                                            mapping.Product.MyShipping =
                                                result[0].Product.Offers[0].BuyingPrice.Shipping.Amount!.Value;
                                        else
                                        {
                                            if (_shipping.ShippingManuelChecked)
                                                if (_shipping.StandardShippingChecked)
                                                    mapping.Product.MyShipping = _shipping.StandardShipping;

                                            if (_shipping.ShippingManuelChecked)
                                                if (_shipping.StaggeredShippingChecked)
                                                    mapping.Product.MyShipping =
                                                        _shipping.CalculateShipping(mapping.Product);
                                        }

                                        mapping.Product.MyPrice = result[0].Product.Offers[0].BuyingPrice.ListingPrice
                                            .Amount!.Value;
                                        ownPriceFound = true;
                                        Console.WriteLine(result[0].Product.Offers[0].BuyingPrice.Shipping.Amount
                                            .Value);
                                    }

                                // A product with no offers at all stops price calculation for this
                                // response.
                                if (result[0].Product.Offers == null)
                                {
                                    calculatePrices = false;
                                }
                            }
                            else
                            {
                                // An empty result is only written to the console; ownPriceFound
                                // stays false, so no price is worked out.
                                Console.WriteLine("count = 0");
                                Console.WriteLine(result.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            // A failed fallback call is logged; ownPriceFound stays false, so
                            // pricing for this product is skipped.
                            Logging.WriteLog(e, 2, _openProjectPath, "Fehler beim Abrufen der Produktdaten für den Vergleich",
                                "ASIN: " + mapping.Product.Asin, "SKU: " + mapping.Product.cSellerSKU);
                        }
                    }

                    // Pricing needs a known own price. The sole-seller test reads as no offers, or
                    // one offer that is mine, or two or more offers that are all mine, because &&
                    // binds tighter than ||. In those cases FindCheapestOffer finds no other
                    // seller, so the sole-seller result stands.
                    if (calculatePrices && ownPriceFound)
                    {
                        if (item.Body.Payload.Offers.Count == 0 || item.Body.Payload.Offers.Count == 1 && myOfferFound ||
                            item.Body.Payload.Offers.Count >= 2 && onlyMyOffers)
                        {
                            HandleSoleSeller(mapping.Product);
                        }

                        // Skipped when an own offer holds the Buy Box and NoChangeOnBuyBox is set.
                        // LowestPriceSellerFBA is set before CalculateNewPrice because
                        // CalculatePriceDifference reads it to choose the margin.
                        if (CheckCalculateNewPrice(item))
                        {
                            var cheapestOffer = FindCheapestOffer(mapping);
                            mapping.Product.LowestPriceSellerFBA = cheapestOffer?.IsFulfilledByAmazon == true;
                            if (cheapestOffer != null)
                                CalculateNewPrice(mapping, cheapestOffer);
                        }
                    }
                }
            } 
        }
        // Runs after all responses, over the window's products, so the fixed-price and MinPrice
        // checks see each product's final state.
        foreach (var product in products)
        {
            EveryProductNeedsToCheck(product);
        }
    }

    /// <summary>
    /// Applies four sole-seller rules in the order Max, Min, Middle, NoChange, each only for an
    /// optimized product. A rule is on through the project flag when UseGlobalSettings is set, or
    /// through the product flag when UseProductSpecificSettings is set. Each enabled rule
    /// overwrites NewPrice, so the last one wins. Example with Max and Min on, MinPrice 10,
    /// MaxPrice 20 and MyPrice 15: Max sets 20, then Min sets 10, and the result is 10.
    /// </summary>
    private void HandleSoleSeller(Product p)
    {
        p.SoleSeller = true;
        if (p.ProductDetails != null && p.ProductDetails.OptimizeProduct)
        {
            if ((p.ProductDetails.UseGlobalSettings && _projectSettings.PriceRuleMaxPriceOnSoleSeller) ||
                (p.ProductDetails.UseProductSpecificSettings && p.ProductDetails.MaxPriceOnSoleSeller))
                if (p.ProductDetails.MaxPrice != 0 && p.MyPrice != p.ProductDetails.MaxPrice)
                {
                    p.NewPrice = p.ProductDetails.MaxPrice;
                    p.Synchronize = true;
                }
        }

        if (p.ProductDetails != null && p.ProductDetails.OptimizeProduct)
        {
            // A MinPrice of 0 counts as unset here too, and this rule replaces a price set by the
            // Max rule above.
            if ((p.ProductDetails.UseGlobalSettings && _projectSettings.PriceRuleMinPriceOnSoleSeller) ||
                (p.ProductDetails.UseProductSpecificSettings && p.ProductDetails.MinPriceOnSoleSeller))
                if (p.ProductDetails.MinPrice != 0 && p.MyPrice != p.ProductDetails.MinPrice)
                {
                    p.NewPrice = p.ProductDetails.MinPrice;
                    p.Synchronize = true;
                }
        }

        if (p.ProductDetails != null && p.ProductDetails.OptimizeProduct)
        {
            // Example with MiddlePrice 15 and MyPrice 12: NewPrice becomes 15 with sync. With
            // MiddlePrice 0 and MinPrice 10, it becomes 10.
            if ((p.ProductDetails.UseGlobalSettings && _projectSettings.PriceRuleMiddlePriceOnSoleSeller) ||
                (p.ProductDetails.UseProductSpecificSettings && p.ProductDetails.MiddlePriceOnSoleSeller))
            {
                // When MiddlePrice is 0, it is treated as unset and the rule falls back to
                // MinPrice, unless that is unset (0) too.
                if (p.ProductDetails.MiddlePrice != 0)
                {
                    if (p.MyPrice != p.ProductDetails.MiddlePrice)
                    {
                        p.NewPrice = p.ProductDetails.MiddlePrice;
                        p.Synchronize = true;
                    }
                }
                else
                {
                    if (p.ProductDetails.MinPrice != 0 && p.MyPrice != p.ProductDetails.MinPrice)
                    {
                        p.NewPrice = p.ProductDetails.MinPrice;
                        p.Synchronize = true;
                    }
                }
            }
        }

        if (p.ProductDetails != null && p.ProductDetails.OptimizeProduct)
        {
            // NoChange undoes any earlier rule, giving NewPrice 0 and no sync even when Max, Min
            // or Middle set a price above.
            if ((p.ProductDetails.UseGlobalSettings && _projectSettings.PriceRuleNoChangeOnSoleSeller) ||
                (p.ProductDetails.UseProductSpecificSettings && p.ProductDetails.NoChangeOnSoleSeller))
            {
                p.NewPrice = 0;
                p.Synchronize = false;
            }
        }

        // The lower clamp applies only when the product is not already marked for sync. The upper
        // clamp applies whenever a MaxPrice is set; a MaxPrice of 0 is unset.
        if (p.ProductDetails != null && p.NewPrice < p.ProductDetails.MinPrice && p.NewPrice != 0 && !p.Synchronize)
            p.NewPrice = p.ProductDetails.MinPrice;
        // Example: MaxPrice 20 and NewPrice 25 gives 20. A NewPrice of 0 is left as it is by both
        // clamps.
        if (p.ProductDetails != null && p.ProductDetails.MaxPrice != 0 && p.NewPrice > p.ProductDetails.MaxPrice)
            p.NewPrice = p.ProductDetails.MaxPrice;
    }

    /// <summary>
    /// Returns false only when an own offer, of either fulfilment type, has IsBuyBoxWinner true and
    /// NoChangeOnBuyBox is set.
    /// </summary>
    private bool CheckCalculateNewPrice(ItemOffersResponse item)
    {
        var isWinningBuyBox = false;
        for (var i = 0; i < item.Body.Payload.Offers.Count; i++)
        {
            var offerDetail = item.Body.Payload.Offers[i];
            if (offerDetail.SellerId == _projectSettings.TraderID)
                if (offerDetail.IsBuyBoxWinner.HasValue)
                    if (offerDetail.IsBuyBoxWinner.Value)
                        isWinningBuyBox = true;
        }

        if (isWinningBuyBox && _projectSettings.NoChangeOnBuyBox)
            return false;

        return true;
    }

    /// <summary>
    /// Returns the first offer in payload order that comes from another seller and passes
    /// CheckConsiderOffer. No prices are compared, so the result is the cheapest only if the offers
    /// arrive sorted by price; null means no other seller qualified.
    /// </summary>
    private OfferDetail? FindCheapestOffer(MappingProductResponse mapping)
    {
        // When the setting for the product's type prefers FBA competitors, a first pass looks only
        // at FBA offers; if none qualifies, the general pass below takes offers of any type.
        if ((!mapping.Product.FBA && _projectSettings.StandardWithStandardWhenNoFBA) ||
            (mapping.Product.FBA && _projectSettings.FBAOnlyFBAElseStandard))
        {
            for (var i = 0; i < mapping.ProductPricingOffersResponse.Body.Payload.Offers.Count; i++)
            {
                var fbaOffer = mapping.ProductPricingOffersResponse.Body.Payload.Offers[i];
                if (mapping.ProductPricingOffersResponse.Body.Payload.Offers[i].IsFulfilledByAmazon.GetValueOrDefault())
                        if (fbaOffer.SellerId != _projectSettings.TraderID && CheckConsiderOffer(mapping, fbaOffer))
                            return fbaOffer;
            }
        }

        for (var i = 0; i < mapping.ProductPricingOffersResponse.Body.Payload.Offers.Count; i++)
        {
            var offer = mapping.ProductPricingOffersResponse.Body.Payload.Offers[i];
            if (offer.SellerId != _projectSettings.TraderID && CheckConsiderOffer(mapping, offer))
                return offer;
        }

        return null;
    }

    /// <summary>
    /// All three filters must pass. The FBA check runs first and the rating check last, and
    /// &amp;&amp; stops at the first failure.
    /// </summary>
    private bool CheckConsiderOffer(MappingProductResponse mapping, OfferDetail offer)
    {
        if (ConsiderOfferBecauseOfStdFba(mapping, offer) &&
            ConsiderOfferBecauseOfShippingTime(mapping, offer) &&
            ConsiderOfferBecauseOfRating(mapping, offer))
            return true;
        return false;
    }

    /// <summary>
    /// Sorts the offer into day bands using MaximumHours / 24; for example, 72 hours gives 3, which
    /// falls in the 3-7 band. Product flags are used when ProductDetails exists and
    /// UseGlobalSettings is false, and project flags otherwise. An offer outside every enabled band
    /// is rejected.
    /// </summary>
    private bool ConsiderOfferBecauseOfShippingTime(MappingProductResponse mapping, OfferDetail offer)
    {
        var hours = offer.ShippingTime.MaximumHours / 24;
        if (mapping.Product.ProductDetails != null && mapping.Product.ProductDetails.UseGlobalSettings == false)
        {
            if (mapping.Product.ProductDetails.ConsiderSeller0Days)
                if (0 <= hours && hours <= 2)
                    return true;
            if (mapping.Product.ProductDetails.ConsiderSeller3Days)
                if (3 <= hours && hours <= 7)
                    return true;
            if (mapping.Product.ProductDetails.ConsiderSeller8Days)
                if (8 <= hours && hours <= 13)
                    return true;
            if (mapping.Product.ProductDetails.ConsiderSeller14Days)
                if (14 <= hours)
                    return true;
        }
        else
        {
            if (_projectSettings.ConsiderDeliveryTime0To2)
                if (0 <= hours && hours <= 2)
                    return true;
            if (_projectSettings.ConsiderDeliveryTime3To7)
                if (3 <= hours && hours <= 7)
                    return true;
            if (_projectSettings.ConsiderDeliveryTime8To13)
                if (8 <= hours && hours <= 13)
                    return true;
            if (_projectSettings.ConsiderDeliveryTime14AndMore)
                if (14 <= hours)
                    return true;
        }

        return false;
    }

    private bool ConsiderOfferBecauseOfRating(MappingProductResponse mapping, OfferDetail offer)
    {
        try
        {
            if (offer.SellerFeedbackRating != null)
            {
                var rate = offer.SellerFeedbackRating.SellerPositiveFeedbackRating;
                // Offers from this seller ID are rated 100, so they pass whenever the 98-100 band
                // is enabled.
                if (offer.SellerId == "A3JWKAKR8XB7XF")
                    rate = 100;
                // Bands are 98-100 inclusive, then half-open ranges below, and anything under 70
                // at the bottom; an enabled band containing rate accepts the offer.
                if (mapping.Product.ProductDetails != null &&
                    mapping.Product.ProductDetails.UseGlobalSettings == false)
                {
                    if (mapping.Product.ProductDetails.ConsiderSeller98Percent)
                        if (98 <= rate && rate <= 100)
                            return true;
                    if (mapping.Product.ProductDetails.ConsiderSeller95Percent)
                        if (95 <= rate && rate < 98)
                            return true;
                    if (mapping.Product.ProductDetails.ConsiderSeller90Percent)
                        if (90 <= rate && rate < 95)
                            return true;
                    if (mapping.Product.ProductDetails.ConsiderSeller80Percent)
                        if (80 <= rate && rate < 90)
                            return true;
                    if (mapping.Product.ProductDetails.ConsiderSeller70Percent)
                        if (70 <= rate && rate < 80)
                            return true;
                    if (mapping.Product.ProductDetails.ConsiderSeller69Percent)
                        if (rate < 70)
                            return true;
                }
                else
                {
                    if (_projectSettings.ConsiderRating98To100)
                        if (98 <= rate && rate <= 100)
                            return true;
                    if (_projectSettings.ConsiderRating95To97)
                        if (95 <= rate && rate < 98)
                            return true;
                    if (_projectSettings.ConsiderRating90To94)
                        if (90 <= rate && rate < 95)
                            return true;
                    if (_projectSettings.ConsiderRating80To89)
                        if (80 <= rate && rate < 90)
                            return true;
                    if (_projectSettings.ConsiderRating70To79)
                        if (70 <= rate && rate < 80)
                            return true;
                    if (_projectSettings.ConsiderRating69AndLess)
                        if (rate < 70)
                            return true;
                }
            }
            else if (_projectSettings.ConsiderSellerJustLaunched)
            {
                return true;
            }
        }
        catch (Exception)
        {
            //ignore
        }


        return false;
    }

    /// <summary>
    /// FBA products accept any offer with FBAWithLowestGenerally or FBAOnlyFBAElseStandard, only
    /// non-FBA offers with FBAWithStandard, and only FBA offers with FBAOnlyFBA; Standard products
    /// follow the same pattern with their own flags. The else-standard flags accept every type here
    /// because FindCheapestOffer's first pass applies the FBA preference.
    /// </summary>
    private bool ConsiderOfferBecauseOfStdFba(MappingProductResponse mapping, OfferDetail offer)
    {
        var isFbaSeller = offer.IsFulfilledByAmazon!.Value;
        if (mapping.Product.FBA)
        {
            if (_projectSettings.FBAWithLowestGenerally)
                return true;
            if (_projectSettings.FBAWithStandard && !isFbaSeller)
                return true;
            if (_projectSettings.FBAOnlyFBA && isFbaSeller)
                return true;
            if (_projectSettings.FBAOnlyFBAElseStandard)
                return true;
        }
        else
        {
            if (_projectSettings.StandardWithLowestGenerally)
                return true;
            if (_projectSettings.StandardWithStandard && !isFbaSeller)
                return true;
            if (_projectSettings.StandardWithFBA && isFbaSeller)
                return true;
            if (_projectSettings.StandardWithStandardWhenNoFBA)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Stores the chosen competitor's price and shipping on the product before branching, because
    /// both calculation paths and CalculatePriceDifference read them.
    /// </summary>
    private void CalculateNewPrice(MappingProductResponse mapping, OfferDetail offer)
    {
        mapping.Product.LowestPrice = offer.ListingPrice.Amount!.Value;
        mapping.Product.LowestPriceShipping = offer.Shipping.Amount!.Value;
        if (mapping.Product.ProductDetails == null)
            CalculateNewPriceWithoutProductdetails(mapping.Product);
        else
            CalculateNewPriceWithProductdetails(mapping.Product);
    }

    /// <summary>
    /// Used when the product has no ProductDetails: a new price is set only when the competitor's
    /// total is above mine plus the margin. Example: mine 12+2=14, competitor total 16, margin 0.10
    /// gives diff 2 and newPrice 13.90, and since 16 &gt; 14.10 the product gets NewPrice 13.90
    /// with sync.
    /// </summary>
    private void CalculateNewPriceWithoutProductdetails(Product p)
    {
        if (p.LowestPrice != 0 || p.LowestPriceShipping != 0)
        {
            var lowestPriceWithShipping = Math.Round(p.LowestPrice + p.LowestPriceShipping, 2);
            var myPriceWithShipping = Math.Round(p.MyPrice + p.MyShipping, 2);
            var priceDifference = CalculatePriceDifference(p);
            var diff = lowestPriceWithShipping - myPriceWithShipping;
            var newPrice = Math.Round(p.MyPrice + diff - priceDifference, 2);
            var synchronize = true;
            var maxPriceDiff = Math.Round(myPriceWithShipping + priceDifference, 2);

            // Example: mine 14 against a competitor total of 13 gives Differenzpreis 1 and a
            // percentage of 107.69..., stored rounded as 108.
            var additionalDiff = (p.MyPrice + p.MyShipping) - p.LowestPrice - p.LowestPriceShipping;
            var percentageDiff = (p.MyPrice + p.MyShipping) / (p.LowestPrice + p.LowestPriceShipping) * 100;
            decimal priceAdjustment = 0;

            // Example with competitor 10+3=13 and mine 12+2=14: diff is -1 and PriceAdjustment is
            // 10.90; since 13 <= 14.10, NewPrice becomes 0 and there is no sync.
            if (diff < 0)
                priceAdjustment = Math.Round(p.MyPrice + diff - priceDifference, 2);

            if (Math.Round(lowestPriceWithShipping, 2) <= Math.Round(maxPriceDiff, 2) || newPrice == p.MyPrice)
            {
                newPrice = 0;
                synchronize = false;
            }

            p.NewPrice = newPrice;
            p.PriceAdjustment = priceAdjustment;
            p.Differenzpreis = Math.Round(additionalDiff, 2);
            p.DifferenzpreisInProzent = Math.Round(percentageDiff);
            p.SoleSeller = false;
            p.Synchronize = synchronize;
        }
        else
        {
            // Both competitor amounts at 0 count as no competitor price, and the product is marked
            // sole seller without a price change.
            p.SoleSeller = true;
        }
    }

    /// <summary>
    /// Does nothing unless a competitor amount is non-zero and OptimizeProduct is set. Unlike the
    /// path without details, it targets the competitor's total minus my shipping and margin,
    /// whether that is below or above my price.
    /// </summary>
    private void CalculateNewPriceWithProductdetails(Product p)
    {
        if (p.LowestPrice != 0 || p.LowestPriceShipping != 0)
            if (p.ProductDetails!.OptimizeProduct)
            {
                var lowestPriceWithShipping = Math.Round(p.LowestPrice + p.LowestPriceShipping, 2);
                var synchronize = true;
                var priceDifference = CalculatePriceDifference(p);
                // The new price is the competitor's total minus my shipping minus the margin, then
                // clamped to Min and Max (a Max of 0 is unset). Example: 13 - 2 - 0.10 = 10.90,
                // and with Min 11 this becomes 11.
                var newPrice = Math.Round(lowestPriceWithShipping - p.MyShipping - priceDifference, 2);
                var newPriceOriginal = newPrice;
                var minimumPrice = p.ProductDetails.MinPrice;
                var maximumPrice = p.ProductDetails.MaxPrice;
                if (newPrice < minimumPrice)
                    newPrice = minimumPrice;
                if (maximumPrice != 0 && newPrice > maximumPrice)
                    newPrice = maximumPrice;

                // When the clamped price equals MyPrice, nothing is sent and PriceAdjustment keeps
                // the unclamped target, for example 10.90 with MinPrice 11 and MyPrice 11.
                // Otherwise PriceAdjustment is 0.
                if (newPrice == p.MyPrice)
                {
                    p.PriceAdjustment = newPriceOriginal;
                    newPrice = 0;
                    synchronize = false;
                }
                else
                {
                    p.PriceAdjustment = 0;
                }

                var additionalDiff = (p.MyPrice + p.MyShipping) - p.LowestPrice - p.LowestPriceShipping;
                var percentageDiff = (p.MyPrice + p.MyShipping) / (p.LowestPrice + p.LowestPriceShipping) * 100;

                p.NewPrice = newPrice;
                p.Differenzpreis = Math.Round(additionalDiff, 2);
                p.DifferenzpreisInProzent = Math.Round(percentageDiff);
                p.SoleSeller = false;
                p.Synchronize = synchronize;
            }
    }

    /// <summary>
    /// Returns the margin by which to stay below the competitor. Product-specific settings choose
    /// only by the competitor's fulfilment type; global settings choose by both own and competitor
    /// type. A % type takes that percentage of the competitor total, so 5 % of 13 is 0.65.
    /// </summary>
    private decimal CalculatePriceDifference(Product p)
    {
        decimal priceDifference = 0;
        try
        {
            // An unknown type here falls back to the text margin given to the constructor. Text
            // that decimal.Parse cannot read throws, is logged below, and leaves the margin at 0.
            if (p.ProductDetails != null && p.ProductDetails.UseProductSpecificSettings)
            {
                if (p.LowestPriceSellerFBA)
                {
                    if (p.ProductDetails.PriceDifferenceFBAType.Trim() == "%")
                    {
                        var percent = p.ProductDetails.PriceDifferenceFBA;
                        priceDifference = (p.LowestPrice + p.LowestPriceShipping) * percent / 100;
                    }
                    else
                    {
                        if (p.ProductDetails.PriceDifferenceFBAType.Trim() == "€" ||
                            p.ProductDetails.PriceDifferenceFBAType.Trim() == "$")
                            priceDifference = p.ProductDetails.PriceDifferenceFBA;
                        else
                            priceDifference = decimal.Parse(_priceDifference);
                    }
                }
                else
                {
                    if (p.ProductDetails.PriceDifferenceStandardType.Trim() == "%")
                    {
                        var percent = p.ProductDetails.PriceDifferenceStandard;
                        priceDifference = (p.LowestPrice + p.LowestPriceShipping) * percent / 100;
                    }
                    else
                    {
                        if (p.ProductDetails.PriceDifferenceStandardType.Trim() == "€" ||
                            p.ProductDetails.PriceDifferenceStandardType.Trim() == "$")
                            priceDifference = p.ProductDetails.PriceDifferenceStandard;
                        else
                            priceDifference = decimal.Parse(_priceDifference);
                    }
                }
            }

            // If both UseProductSpecificSettings and UseGlobalSettings are set, this block runs
            // second and overwrites the margin; with neither set, the margin stays 0.
            if (p.ProductDetails == null || (p.ProductDetails != null && p.ProductDetails.UseGlobalSettings))
            {
                var priceDifferenceStdFba = _projectSettings.PriceDifferenceStdFBA;
                var priceDifferenceStdStd = _projectSettings.PriceDifferenceStdStd;
                var priceDifferenceFBAStd = _projectSettings.PriceDifferenceFBAStd;
                var priceDifferenceFBAFBA = _projectSettings.PriceDifferenceFBAFBA;

                var priceDifferenceTypeStdStd = _projectSettings.PriceDifferenceTypeStdStd;
                var priceDifferenceTypeStdFba = _projectSettings.PriceDifferenceTypeStdFBA;
                var priceDifferenceTypeFbaStd = _projectSettings.PriceDifferenceTypeFBAStd;
                var priceDifferenceTypeFbaFba = _projectSettings.PriceDifferenceTypeFBAFBA;


                // Pair names give the own type first, then the competitor type: FBAStd is an FBA
                // product against a Standard competitor.
                if (p.LowestPriceSellerFBA)
                {
                    if (p.FBA)
                        switch (priceDifferenceTypeFbaFba.Trim())
                        {
                            // Any type other than % falls through to a fixed amount, so € and $
                            // behave the same as an unknown type.
                            case "%":
                                {
                                    var percent = priceDifferenceFBAFBA;
                                    priceDifference = (p.LowestPrice + p.LowestPriceShipping) * percent / 100;
                                    break;
                                }
                            case "€":
                            case "$":
                                {
                                    priceDifference = priceDifferenceFBAFBA;
                                    break;
                                }
                            default:
                                {
                                    priceDifference = priceDifferenceFBAFBA;
                                    break;
                                }
                        }
                    else
                        switch (priceDifferenceTypeStdFba.Trim())
                        {
                            case "%":
                                {
                                    var percent = priceDifferenceStdFba;
                                    priceDifference = (p.LowestPrice + p.LowestPriceShipping) * percent / 100;
                                    break;
                                }
                            case "€":
                            case "$":
                                {
                                    priceDifference = priceDifferenceStdFba;
                                    break;
                                }
                            default:
                                {
                                    priceDifference = priceDifferenceStdFba;
                                    break;
                                }
                        }
                }
                else
                {
                    if (p.FBA)
                        switch (priceDifferenceTypeFbaStd.Trim())
                        {
                            case "%":
                                {
                                    var percent = priceDifferenceFBAStd;
                                    priceDifference = (p.LowestPrice + p.LowestPriceShipping) * percent / 100;
                                    break;
                                }
                            case "€":
                            case "$":
                                {
                                    priceDifference = priceDifferenceFBAStd;
                                    break;
                                }
                            default:
                                {
                                    priceDifference = priceDifferenceFBAStd;
                                    break;
                                }
                        }
                    else
                        switch (priceDifferenceTypeStdStd.Trim())
                        {
                            case "%":
                                {
                                    var percent = priceDifferenceStdStd;
                                    priceDifference = (p.LowestPrice + p.LowestPriceShipping) * percent / 100;
                                    break;
                                }
                            case "€":
                            case "$":
                                {
                                    priceDifference = priceDifferenceStdStd;
                                    break;
                                }
                            default:
                                {
                                    priceDifference = priceDifferenceStdStd;
                                    break;
                                }
                        }
                }
            }
        }
        catch (Exception ex)
        {
            // The margin assigned before the error is returned, which is 0 when nothing was
            // assigned yet.
            Logging.WriteLog(ex, 2, _openProjectPath, "Fehler bei der Berechnung der Preisdifferenz",
                "ASIN: " + p.Asin, "SKU: " + p.cSellerSKU);
        }

        return priceDifference;
    }
}
