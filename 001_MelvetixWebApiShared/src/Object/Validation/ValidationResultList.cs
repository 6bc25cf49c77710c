/*
 * List of validation results with a summary. IsValid is true unless some result has a non-empty
 * ErrorMessage, so an empty list counts as valid. Message puts each result's ErrorMessage on its
 * own line, writing a blank line for a null or empty one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;

namespace Melvetix.WebApi.Shared.Object.Validation
{
    public class ValidationResultList : List<ValidationResult>
    {
        public ValidationResultList(IEnumerable<ValidationResult> validationResults)
        {
            this.AddRange(validationResults);
        }

        public bool IsValid
        {
            get
            {
                return !this.Any(o => (!string.IsNullOrEmpty(o.ErrorMessage)));
            }
        }
        public string Message
        {
            get
            {
                var retStr = new StringBuilder();
                foreach (var result in this)
                {
                    retStr.AppendLine(result.ErrorMessage);
                }
                return retStr.ToString();
            }
        }
    }
}
