/*
 * Carries a cart's data as exchanged in JSON: its URIs, source and target languages, status, word
 * count, price and lists of languages by progress. Only State and TargetLanguages carry Newtonsoft
 * attributes, and State is written as its enum name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace StreamApiTestClient.Models
{
    public class Cart 
    {
        public string Uri { get; set;}
        public string Name { get; set;}

        public string IdiomaNumber { get; set;}

        public string SourceLanguage { get; set;}

        /// <summary>
        /// JsonProperty lets Newtonsoft fill this list through the private setter during
        /// deserialization, while other code can only change the list's contents.
        /// </summary>
        [JsonProperty]
        public List<string> TargetLanguages { get; private set;}

        [ JsonConverter( typeof(StringEnumConverter) ) ]
        public ProjectStatus State { get; set;}

        public PriceInfo PriceInfo { get; set;}

        public long WordCount { get; set;}

        public string ItemsUri { get; set;}

        public string EstimationCommandUri { get; set;}

        public string OrderCommandUri { get; set;}

        public string ProofreadingCommandUri { get; set;}

        public string CloseCommandUri { get; set;}

        public List<string> CancelledLanguages { get; set;}

        public List<string> LanguagesWithFinishedTranslation { get; set;}

        public List<string> LanguagesWithFinishedProofreading { get; set;}

        public List<string> LanguagesWithStartedProofreading { get; set;}

    }
}
