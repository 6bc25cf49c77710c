/*
 * Two environment codes whose serialized EnumMember values are "P" and "D".
 */
using System.Runtime.Serialization;

namespace CardOnFileProcessor.Enums
{
    public enum EnvironmentType
    {
        [EnumMember(Value = "P")]
        P,
        [EnumMember(Value = "D")]
        D
    }
}
