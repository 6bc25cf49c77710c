/*
 * Holds just an access token, shaped like TokenResponse.
 */
namespace CardOnFileProcessor.Objects.Token
{
    public class CoFTokenResponse
    {
        public string AccessToken { get; set; }
    }
}
