/*
 * Card number, numeric expiration month and year, and a card-present flag for tokenization.
 */
namespace CardOnFileProcessor.Objects.CardOnFile
{
    public class ManualCardData
    {
        public int ExpirationMonth { get; set; }
        public int ExpirationYear { get; set; }
        public string CardNumber { get; set; }
        public bool CardPresent { get; set; }
    }
}
