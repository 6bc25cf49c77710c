/*
 * Abstract base holding a status code of any type and a message for responses. SetStatus copies
 * both values from another status; a null status throws.
 */
using System;

namespace Melvetix.WebApi.Shared.Object
{
    public abstract class ResponseStatus<CodeType>
    {
        public ResponseStatus()
        {

        }
        public ResponseStatus(CodeType code)
        {
            Code = code;
        }
        public ResponseStatus(CodeType code, string message)
        {
            Code = code;
            Message = message;
        }
        public CodeType Code { get; set; }
        public string Message { get; set; }

        public void SetStatus(ResponseStatus<CodeType> status)
        {
            Code = status.Code;
            Message = status.Message;
        }
    }
}
