/*
 * Dispatches an input to a conversion function chosen by its runtime type. Subclasses fill the
 * table in RegisterMappers, which runs on the first access to Mappers. Map returns null for null
 * input and throws KeyNotFoundException for unregistered types.
 */
using System;
using System.Collections.Generic;

namespace Melvetix.WebApi.Shared.Utility
{
    public abstract class ObjectMapper<T> : IMapper<T> where T : class
    {
        private Dictionary<Type, Func<object, T>> _mappers;
        private Dictionary<Type, Func<object, T>> Mappers
        {
            get
            {
                if (_mappers != null)
                    return _mappers;
                _mappers = new Dictionary<Type, Func<object, T>>();
                RegisterMappers();
                return _mappers;
            }
        }

        public T Map(object input)
        {
            if (input == null)
                return default(T);

            Type type = input.GetType();
            // The lookup uses the exact runtime type, so a subclass of a registered type is not
            // matched.
            if (!Mappers.ContainsKey(type))
                throw new KeyNotFoundException(String.Format("A mapper for the type \"{0}\" was not registered with the mapper {1}",
                    type.Name, GetType().Name));

            return Mappers[input.GetType()](input);
        }

        protected abstract void RegisterMappers();
        protected void Register(Type inputType, Func<object, T> action)
        {
            // Dictionary.Add throws ArgumentException if the same type is registered twice.
            Mappers.Add(inputType, action);
        }
    }
}
