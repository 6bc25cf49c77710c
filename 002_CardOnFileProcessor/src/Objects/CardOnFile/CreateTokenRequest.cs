namespace CardOnFileProcessor.Objects.CardOnFile
{
    /// <summary>
    /// The body CardOnFileSource posts to the gateway's tokens endpoint.
    /// </summary>
    public class CreateTokenRequest
    {
        public string Environment { get; set; }
        public string APK { get; set; }
        public string EnvironmentType { get; set; }
        public string ClientID { get; set; }
        public string Secret { get; set; }
        public bool multi_use { get; set; }
        public ManualCardData manual_card_data { get; set; }
    }
}
