/*
 * Auth token reply from JSON; only AccessToken is read.
 */
namespace CardOnFileProcessor.Objects.Token
{
    public class TokenResponse
    {
        public string AccessToken { get; set; }
    }
}
