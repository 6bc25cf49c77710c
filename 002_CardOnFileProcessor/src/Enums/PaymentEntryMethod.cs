namespace CardOnFileProcessor.Enums
{
    public enum PaymentEntryMethod
    {
        /// <summary>
        /// The order fixes each member's numeric value, so adding or reordering members changes any
        /// stored or serialized numbers.
        /// </summary>
        Standard, //CardNumber, ExpiryDate, CardSecurityCode fields are read by the POS system and auto - entered onto a PaymentRequest.
        Manual,//Entered onto the point of sale system manually through a keyboard.
        Contactless,//Sent to the capture service through a contactless card, wallet, or token.
        CardNotPresent//Sensitive payment data sent to a card - not -present endpoint through an HTTP library.
    }
}
