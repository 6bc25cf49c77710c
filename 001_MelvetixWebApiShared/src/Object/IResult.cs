/*
 * Pairs a read-only result with a settable ResponseStatus typed by a status code.
 */
namespace Melvetix.WebApi.Shared.Object
{
    public interface IResult<out TResultType, StatusCodeType>
    {
        TResultType Result { get; }
        ResponseStatus<StatusCodeType> Status { get; set; }
    }
}
