/*
 * Reply to a delete request, carrying only the inherited error_no and error_info fields.
 */
namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    public class DeleteResponse : CommonResponse
    {
    }
}
