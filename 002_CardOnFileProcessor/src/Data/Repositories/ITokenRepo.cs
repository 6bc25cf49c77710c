/*
 * Contract for obtaining a token response for a token request.
 */
using CardOnFileProcessor.Objects.Token;

namespace CardOnFileProcessor.Data.Repositories
{
    public interface ITokenRepo
    {
        TokenResponse GetToken(TokenRequest request);
    }
}
