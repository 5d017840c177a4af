/*
 * Holds one item as read back: its name, source content, word count, custom id and per-language
 * target contents, with ContentType written in JSON as its enum name. Most properties are marked
 * ReadOnly(true) through System.ComponentModel; Name, SourceContent, OriginalReferenceUrl and
 * ForProofreading are not.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace StreamApiTestClient.Models
{
    public class Item 
    {

        [ReadOnly( true )]
        public string Uri { get; set;}

        public string Name { get; set; }

        [JsonConverter( typeof(StringEnumConverter) )]
        [ReadOnly( true )]
        public ContentType ContentType { get; set; }

        [ReadOnly( true )]
        public long WordCount { get; set;}

        public string SourceContent { get; set;}

        [ReadOnly(true)]
        public List<ItemTargetContent> TargetContents { get; set;}

        [ReadOnly( true )]
        public string CustomId {get; set;}

        public string OriginalReferenceUrl {get; set;}

        public string ForProofreading { get; set;}

        [ReadOnly(true)]
        public List<string> TargetLanguages { get; set;}
    }
}
