/*
 * Names the three content formats used by Item and ItemSetup.
 */
namespace StreamApiTestClient.Models
{
    public enum ContentType
    {
        PlainText,

        Html,

        Xliff

    }
}
