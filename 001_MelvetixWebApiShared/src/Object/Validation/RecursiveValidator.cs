using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Melvetix.WebApi.Shared.Object.Validation
{
    public static class RecursiveValidator
    {
        /// <summary>
        /// Validates obj's own attributes, then descends into the elements of collection properties
        /// and into non-System property types. All results are gathered into one list.
        /// </summary>
        public static ValidationResultList Validate(object obj)
        {
            //Gather results of the self-referencing validation (if there's any attributes that implements ValidationAttribute on the class-level)
            var validationResults = new List<ValidationResult>();
            var validationContext = new ValidationContext(obj, null, null);
            // Passing true checks every property attribute, not only Required.
            Validator.TryValidateObject(obj, validationContext, validationResults, true);

            //Recursively find all decendant complex properties or collection properties, omitting properties of other object types (string, int etc.)
            var properties = obj.GetType().GetProperties();

            //Collection properties that are implement IEnumerable. The rest of the properties are complexProperties.
            var collectionProperties = obj is string ? Enumerable.Empty<PropertyInfo>() : properties.Where(propInfo => IsCollectionTypePropertyInfo(obj, propInfo)); // exclude string which implements IEnumerable

            foreach (var collectionProperty in collectionProperties)
            {
                var collectionObjects = (IEnumerable)collectionProperty.GetValue(obj, null);
                foreach (var collectionObject in collectionObjects)
                {
                    // A null element has nothing to validate, as with a null complex property.
                    if (collectionObject != null)
                    {
                        validationResults.AddRange(Validate(collectionObject));
                    }
                }
            }
            //The rest of the properties
            var complexProperties = properties.Where(propInfo => IsComplexPropertyInfo(propInfo));
            foreach (var complexProperty in complexProperties)
            {
                var complexObject = complexProperty.GetValue(obj, null);

                if (complexObject != null)
                {
                    validationResults.AddRange(Validate(complexObject));
                }
            }
            var ret = new ValidationResultList(validationResults);
            return ret;
        }
        /// <summary>
        /// Decided by the property's current value. A null value is not IEnumerable, so it is
        /// skipped.
        /// </summary>
        private static bool IsCollectionTypePropertyInfo(object obj, PropertyInfo propertyInfo)
        {
            var value = propertyInfo.GetValue(obj, null);
            return value is IEnumerable && !(value is string);
        }
        /// <summary>
        /// Decided by the declared type's namespace. A property whose type lies outside System is
        /// visited even if it is also a collection.
        /// </summary>
        private static bool IsComplexPropertyInfo(PropertyInfo propertyInfo)
        {
            return propertyInfo != null && !propertyInfo.PropertyType.Namespace.StartsWith("System");
        }
    }
}
