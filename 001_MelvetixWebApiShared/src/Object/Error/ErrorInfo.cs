/*
 * Error payload for data-contract serialization with no XML namespace; Code and Message are always
 * written, while LogID is left out when it is Guid.Empty and StackTrace when it is null.
 */
using System;
using System.Runtime.Serialization;

namespace Melvetix.WebApi.Shared.Object.Error
{
    [Serializable]
    [DataContract(Namespace = "")]
    public class ErrorInfo
    {
        [DataMember(Name = "Code", IsRequired = true, Order = 1)]
        public string Code { get; set; }

        [DataMember(Name = "Message", IsRequired = true, Order = 2)]
        public string Message { get; set; }

        [DataMember(Name = "LogID", IsRequired = false, Order = 3, EmitDefaultValue = false)]
        public Guid LogID { get; set; }

        [DataMember(Name = "StackTrace", IsRequired = false, Order = 4, EmitDefaultValue = false)]
        public string StackTrace { get; set; }
    }
}
