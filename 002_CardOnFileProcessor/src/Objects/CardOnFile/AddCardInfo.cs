/*
 * Holds one card as plain strings: unique id, holder name, number, expiration date and profile id.
 */
namespace CardOnFileProcessor.Objects.CardOnFile
{
    public class AddCardInfo
    {
        public string UniqueId { get; set; }
        public string CardHolderName { get; set; }
        public string CardNumber { get; set; }
        public string ExpirationDate { get; set; }
        public string ProfileId { get; set; }
    }
}
