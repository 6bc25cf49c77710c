/*
 * Contract for creating a card-on-file token from a request.
 */
using CardOnFileProcessor.Objects.CardOnFile;

namespace CardOnFileProcessor.Data.Repositories
{
    public interface ICardOnFileRepo
    {
        CreateTokenResponse AddCardOnFileToken(CreateTokenRequest request);
    }
}
