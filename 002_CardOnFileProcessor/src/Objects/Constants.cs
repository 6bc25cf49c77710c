/*
 * Regular-expression patterns for validating card security codes, postal codes and cardholder
 * names.
 */
namespace CardOnFileProcessor.Objects
{
    internal static class Constants
    {
        public static class Regex
        {
            public const string CardSecurityCode = @"^\d{3,4}$";
            public const string AddressPostalCode = @"^[a-zA-Z\d_\-]([a-zA-Z\d_\ \-]{0,11}[a-zA-Z\d_\-])?$";
            /// <summary>
            /// Rejects names made only of punctuation or whitespace, or only digits with single
            /// spaces or hyphens.
            /// </summary>
            public const string CardHolderName = @"^(?!(\s|'|,|-|\.)+$|(\d ?-?)+$)[a-zA-Z\s',\.\d-]{0,74}$";
        }
    }
}
