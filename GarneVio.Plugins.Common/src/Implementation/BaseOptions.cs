/*
 * Keeps option values keyed by an enum value, boxed as object, and returns them cast to whatever
 * type the caller asks for.
 */
using System.Collections.Generic;
using GarneVio.Plugins.Common.Exceptions;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Plugins.Common.Implementation
{
    public class BaseOptions<TEnum> : IOptions<TEnum>
    {
        private readonly IDictionary<TEnum, object> optionsValues = new Dictionary<TEnum, object>();

        /// <summary>
        /// Throws OptionIsMissedException naming the enum type and the option when absent. The cast
        /// unboxes exactly, so an int stored and read back as long throws InvalidCastException.
        /// </summary>
        public TResult GetOption<TResult>(TEnum option)
        {
            if (optionsValues.ContainsKey(option))
            {
                return (TResult) optionsValues[option];
            }

            throw new OptionIsMissedException(typeof(TEnum), option.ToString());
        }

        /// <summary>
        /// Falls back to defaultValue only when the key is absent; a stored value of another type
        /// still throws on the cast.
        /// </summary>
        public TResult GetOption<TResult>(TEnum option, TResult defaultValue)
        {
            if (!optionsValues.ContainsKey(option))
            {
                return defaultValue;
            }

            return (TResult) optionsValues[option];
        }

        /// <summary>
        /// Replaces an existing value or adds a new one, so setting an option twice keeps the last
        /// value.
        /// </summary>
        public void SetOption<TValue>(TEnum option, TValue value)
        {
            if (optionsValues.ContainsKey(option))
            {
                optionsValues[option] = value;
            }
            else
            {
                optionsValues.Add(option, value);
            }
        }
    }
}
