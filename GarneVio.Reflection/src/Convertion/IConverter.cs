/*
 * Contract for converting a value to a target type, with a fallback default.
 */
using System;

namespace GarneVio.Reflection.Convertion
{
    public interface IConverter
    {
        object Convert(object value, Type target, object @default);
    }
}
