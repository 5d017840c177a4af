/*
 * Holds a notification URI and a list of languages to proofread.
 */
using System.Collections.Generic;

namespace StreamApiTestClient.Models
{
    public class ProofreadingInfo
    {
        public string NotificationUri { get; set;}
        public List<string> LanguagesToProofread { get; set;}
    }
}
