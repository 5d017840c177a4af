/*
 * Holds a list of per-language prices plus an overall total, as Cart.PriceInfo.
 */
using System.Collections.Generic;

namespace StreamApiTestClient.Models
{
    public class PriceInfo
    {
        public List<LanguagePrice> LanguagePrices { get; set;}
        public Price TotalPrice { get; set;}
    }
}
