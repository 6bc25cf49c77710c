namespace CardOnFileProcessor.Objects.Token
{
    /// <summary>
    /// The body TokenSource posts to the gateway's auth token endpoint.
    /// </summary>
    public class TokenRequest
    {
        public string EnvironmentType { get; set; }
        public string Environment { get; set; }
        public int? ProductId { get; set; }
        public string ClientID { get; set; }
        public string Secret { get; set; }
    }
}
