/*
 * Builds a TokenRequest from the caller's environment and credentials and sends it through
 * TokenSource. It returns the reply only when it carries a non-empty AccessToken.
 */
using CardOnFileProcessor.Data.Token;
using CardOnFileProcessor.Objects.Token;

namespace CardOnFileProcessor.Logic.Token
{
    public class GetTokenOperation
    {
        /// <summary>
        /// Returns null when the gateway gives no token.
        /// </summary>
        public TokenResponse GetToken(string environmentType, string environment, int? productId, string clientId, string secret)
        {
            TokenRequest request = new TokenRequest();
            request.EnvironmentType = environmentType;
            request.Environment = environment;
            request.ProductId = productId;
            request.ClientID = clientId;
            request.Secret = secret;

            TokenResponse response = new TokenSource().Execute(request);

            // A refused request (null from TokenSource) and a reply without a token both give
            // null, so callers need to check only one value.
            if (response == null || string.IsNullOrEmpty(response.AccessToken))
            {
                return null;
            }

            return response;
        }
    }
}
