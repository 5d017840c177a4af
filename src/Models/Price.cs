/*
 * Holds an amount and its currency, both kept as strings.
 */
namespace StreamApiTestClient.Models
{
    public class Price
    {   
        public string Value { get; set;}
        public string Currency { get; set;}
    }
}
