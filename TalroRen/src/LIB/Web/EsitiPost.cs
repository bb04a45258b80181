/*
 * Outcome codes that SendJson sets on a post result.
 */
namespace TalroRen.LIB.Web
{
    public enum EsitiPost
    {
        OK,
        Timeout,
        InvalidParameters,
        ErrorPostStatusCode,
        CheckAndDeserializeError
    }
}
