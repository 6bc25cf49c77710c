/*
 * Declares mapping any object input to a result of type T.
 */
namespace Melvetix.WebApi.Shared.Utility
{
    public interface IMapper<out T>
    {
        T Map(object input);
    }
}
