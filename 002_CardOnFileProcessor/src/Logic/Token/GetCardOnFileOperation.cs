/*
 * Hands a card tokenization request and the authorization value to CardOnFileSource and returns
 * its reply unchanged.
 */
using CardOnFileProcessor.Data.CardOnFile;
using CardOnFileProcessor.Objects.CardOnFile;

namespace CardOnFileProcessor.Logic.Token
{
    public class GetCardOnFileOperation
    {
        public CreateTokenResponse GetCardOnFile(CreateTokenRequest request, string authorization)
        {
            return new CardOnFileSource().Execute(request, authorization);
        }
    }
}
