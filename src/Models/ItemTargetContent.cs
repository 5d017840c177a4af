/*
 * Holds one target language's result for an item: translated content and reference URL,
 * proofreading outcome, proofread content and comment. Every property except
 * TranslatedReferenceUrl is marked ReadOnly(true).
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace StreamApiTestClient.Models
{
    public class ItemTargetContent
    {
        [ReadOnly(true)]
        public string TargetLanguage { get; set; }

        [ReadOnly(true)]
        public string TranslatedContent { get; set; }

        public string TranslatedReferenceUrl {get; set;}

        [ReadOnly(true)]
        public bool ProofreadingOk { get; set; }

        [ReadOnly(true)]
        public string ProofreadContent { get; set; }

        [ReadOnly(true)]
        public string ProofreadersComment { get; set; }
    }
}
