/*
 * Declares an operation that takes an IRequest-based request and returns a response of the given
 * type.
 */
using Melvetix.WebApi.Shared.Object;

namespace Melvetix.WebApi.Shared.Logic
{
    public interface IBusinessOperation<in TRequestType, out TResponseType> where TRequestType : IRequest
    {
        TResponseType Run(TRequestType request);
    }
}
