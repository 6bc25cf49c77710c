/*
 * Marks request objects, each of which exposes a ValidationRequestId string.
 */
namespace Melvetix.WebApi.Shared.Object
{
    public interface IRequest
    {
        string ValidationRequestId { get; }
    }
}
