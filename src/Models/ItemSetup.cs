/*
 * Holds the fields supplied to create an item, like Item but without its URI, word count or target
 * contents, and with ContentType written as its enum name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace StreamApiTestClient.Models
{
    public class ItemSetup 
    {

        public string Name { get; set; }

        [JsonConverter( typeof(StringEnumConverter) )]
        public ContentType ContentType { get; set; }

        public string SourceContent { get; set;}

        public string CustomId {get; set;}

        public string OriginalReferenceUrl {get; set;}

        public bool ForProofreading { get; set;}

        public List<string> TargetLanguages { get; set;}
    }
}
