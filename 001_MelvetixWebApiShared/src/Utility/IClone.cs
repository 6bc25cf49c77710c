/*
 * Declares a Clone method returning a value of the given type.
 */
namespace Melvetix.WebApi.Shared.Utility
{
    public interface IClone<T>
    {
        T Clone();
    }
}
