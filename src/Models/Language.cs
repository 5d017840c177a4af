/*
 * Pairs a language name with its code string.
 */
namespace StreamApiTestClient.Models
{
    public class Language
    {
        public string Name { get; set; }

        public string Code { get; set; }
    }
}
