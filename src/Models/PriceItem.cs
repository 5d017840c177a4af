/*
 * One priced service line: total and unit price, service name, volume and its unit.
 */
namespace StreamApiTestClient.Models
{
    public class PriceItem
    {
        public Price Price { get; set;}
        public UnitPrice UnitPrice { get; set;}
        public string Service {get; set;}
        public string Volume {get; set;}
        public string VolumeUnit {get; set;}
    }
}
