/*
 * Holds a list of priced line items together with a total Price.
 */
using System.Collections.Generic;

namespace StreamApiTestClient.Models
{
    public class LanguagePrice 
    {
        public List<PriceItem> PriceItems { get; set;}
        public Price TotalPrice { get; set;}
    }
}
