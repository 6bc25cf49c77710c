/*
 * Declares a step that acts on an IRequest-based request and returns nothing.
 */
using Melvetix.WebApi.Shared.Object;

namespace Melvetix.WebApi.Shared.Logic
{
    public interface IPrepPayload<in TRequestType> where TRequestType : IRequest
    {
        void PrepPayload(TRequestType request);
    }
}
