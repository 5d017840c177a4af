/*
 * Holds a per-unit price as value, currency and volume unit strings.
 */
namespace StreamApiTestClient.Models
{
    public class UnitPrice
    {   
        public string Value { get; set;}
        public string Currency { get; set;}
        public string VolumeUnit { get; set;}
    }
}
