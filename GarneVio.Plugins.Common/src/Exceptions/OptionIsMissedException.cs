/*
 * Reports a missing required option; only the two-argument constructor records its type and name,
 * and the other constructors leave both null.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.Plugins.Common.Exceptions
{
    [Serializable]
    public class OptionIsMissedException : ApplicationException
    {
        public OptionIsMissedException()
        {
        }

        public OptionIsMissedException(string message) : base(message)
        {
        }

        public OptionIsMissedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public OptionIsMissedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Calls the parameterless base constructor, so Message keeps its default text and the
        /// details live only in the properties.
        /// </summary>
        public OptionIsMissedException(Type optionType, string optionName)
        {
            OptionType = optionType;
            OptionName = optionName;
        }

        public Type OptionType { get; private set; }
        public string OptionName { get; private set; }
    }
}
