/*
 * Declares a single-method contract that turns a request value into a result.
 */
namespace Melvetix.WebApi.Shared.Data
{
    public interface IDataSource<in TRequestType, out TReturnType>
    {
        TReturnType Execute(TRequestType request);
    }
}
