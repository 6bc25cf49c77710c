/*
 * Gateway reply to card tokenization: a response code, text and token.
 */
namespace CardOnFileProcessor.Objects.CardOnFile
{
    public class CreateTokenResponse
    {
        public string ResponseCode { get; set; }
        public string Token { get; set; }
        public string ResponseText { get; set; }
    }
}
