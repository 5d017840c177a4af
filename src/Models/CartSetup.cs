/*
 * Holds the name and source language given when setting up a cart.
 */
namespace StreamApiTestClient.Models
{
    public class CartSetup
    {
        public string Name { get; set; }

        public string SourceLanguage { get; set;}
    }
}
