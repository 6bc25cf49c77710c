/*
 * Marks response objects, each of which exposes a ValidationResponseId string.
 */
namespace Melvetix.WebApi.Shared.Object
{
    public interface IResponse
    {
        string ValidationResponseId { get; }
    }
}
