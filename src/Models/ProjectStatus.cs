/*
 * Names the Cart status values, from Setup to Closed; Cart serializes the value by name, not
 * number.
 */
namespace StreamApiTestClient.Models
{
    public enum ProjectStatus
    {
        Setup,

        EstimationStarted,

        EstimationFinished,

        TranslationStarted,

        TranslationPartiallyFinished,

        TranslationFinished,

        ProofreadingStarted,

        ProofreadingPartiallyFinished,

        ProofreadingFinished,

        Closed,
    }
}
