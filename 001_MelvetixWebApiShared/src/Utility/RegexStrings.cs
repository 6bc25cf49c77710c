/*
 * Holds regex pattern constants for validating or cleaning fields. Each Xml...InvalidCharacters
 * pattern is a negated class that matches every character outside the allowed set.
 */
namespace Melvetix.WebApi.Shared.Utility
{
    public static class RegexStrings
    {
        // NOTE:  Exclude anchors because String.IsMatch may be used.
        public const string PayliteEmail = @"[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?\.)+[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?";
        public const string Numeric = @"^\d+$";
        /// <summary>
        /// Four digits as YYMM, with year 12 to 99 and month 01 to 12: "2512" matches and "1113"
        /// does not.
        /// </summary>
        public const string ExpirationDate = @"^(1[2-9]|[2-9][0-9])(0[1-9]|1[0-2])$";
        /// <summary>
        /// Matches an empty string, or one or more 11-digit numbers joined by commas with optional
        /// whitespace after each comma.
        /// </summary>
        public const string CommanDelimPhoneNumbers = @"(^$)|(^([0-9]{11})(,\s*[0-9]{11})*$)";
        public const string Hex = @"\A\b[0-9a-fA-F]+\b\Z";
        public const string PhoneNumberUSNumbersOnly = @"^[1][0-9]{10}$";
        public const string CVV = @"^\d{3,4}$";
        public const string ZipCode = @"(^\d{5}$)|(^\d{9}$)";
        /// <summary>
        /// A letter or digit followed by 4 to 29 letters, digits, '.', '_' or '-', for 5 to 30
        /// characters in total.
        /// </summary>
        public const string PayliteUserName = @"^[a-zA-Z\d][a-zA-Z\d._-]{4,29}$";
        public const string MilitaryTime = @"^([0-1][0-9]|2[0-3])[0-5][0-9]$";
        public const string XmlPosBasicStringInvalidCharacters = @"[^a-zA-Z0-9 -]";
        public const string XmlPosEncodedStringInvalidCharacters = @"[^a-zA-Z0-9 \-%=]";
        public const string XmlPosMaskedPanStringInvalidCharacters = @"[^a-zA-Z0-9*]";
        public const string XmlPosTrackStringInvalidCharacters = @"[^a-zA-Z0-9%^?;=/ ]";
        public const string XmlPosZipStringInvalidCharacters = @"[^0-9-]";
        public const string XmlPosTlvStringInvalidCharacters = @"[^a-zA-Z0-9\\]";
    }
}
