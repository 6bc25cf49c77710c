using System.Runtime.Serialization;

namespace CardOnFileProcessor.Enums
{
    public enum CvvMissingReason
    {
        /// <summary>
        /// The text values are the wire names used when serializing; the numbers are not sequential
        /// and should be kept as they are.
        /// </summary>
        [EnumMember(Value = "not_provided")]
        NotProvided = 0,
        //The customer provided a card security number, but it was not legible to the store associate.
        [EnumMember(Value = "value_illegible")]
        ValueIllegible = 2,
        [EnumMember(Value = "not_present")]
        NotPresent = 9
    }
}
