/*
 * Fallback conversion used when no converter is configured. It tries, in order: direct assignment,
 * case-insensitive enum parsing of strings, DateTime, Single and Double parsing with the invariant
 * culture, then IConvertible.ToType with the current culture. A failed parse mostly yields the
 * caller's default, which the facade passes as the member's current value.
 */
namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Text;
	using System.Globalization;

	public class DefaultConverter: IConverter
	{
		
		#region IConverter Members

		object GarneVio.Reflection.Convertion.IConverter.Convert(object value, Type target, object @default)
		{
			// The value must be non-null; ConvertationManager only calls here after its own null
			// check.
			Type source= value.GetType();
			object returnValue= @default;

            if (target.IsAssignableFrom(source))
            {
                returnValue = value;
            }
            else if (target.IsEnum  && (value is string))
            {
                try
                {
                    // Parsing ignores case, so "red" matches a member named Red, and an unknown
                    // name falls back to the default.
                    returnValue = System.Enum.Parse(target, (string)value, true);
                }
                catch(ArgumentException)
                {
                    returnValue= @default;
                }
            }
            else if ( target.ToString().Equals("System.DateTime"))
            {
                // Target types are matched by full name, so only System.DateTime itself takes this
                // branch, not a nullable DateTime.
                try
                {
                    System.IFormatProvider provider = System.Globalization.CultureInfo.InvariantCulture;
                    returnValue = System.DateTime.Parse(value.ToString(), provider);
                }
                catch ( System.Exception e)
                {
                    // A second attempt with the nl-NL culture handles text the invariant culture
                    // rejects.
                    try
                    {
                        System.IFormatProvider provider = new System.Globalization.CultureInfo("nl-NL");
                        returnValue = System.DateTime.Parse(value.ToString(), provider);
                    }
                    catch
                    {
                        // When both cultures fail, DateTime.MinValue is returned rather than the
                        // caller's default.
                        returnValue = System.DateTime.MinValue;
                    }
                }
            }
            else if ( target.ToString().Equals("System.Single"))
            {
                try
                {
                    System.IFormatProvider provider = System.Globalization.CultureInfo.InvariantCulture;
                    returnValue = Single.Parse(value.ToString(), provider);
                }
                catch ( System.Exception e)
                {
                    returnValue = @default;
                }
            }
            else if ( target.ToString().Equals("System.Double"))
            {
                try
                {
                    System.IFormatProvider provider = System.Globalization.CultureInfo.InvariantCulture;
                    returnValue = Double.Parse(value.ToString(), provider);
                }
                catch ( System.Exception e)
                {
                    returnValue = @default;
                }
            }
			else if(value is IConvertible)
			{
				try
				{
					// Only FormatException is caught; InvalidCastException or OverflowException
					// from ToType reach the caller.
					returnValue= (value as IConvertible).ToType(target, CultureInfo.CurrentCulture);
				}
				catch(FormatException)
				{
					//ignore it
					returnValue= @default;
				}
			}
			// When no branch applies, for example a non-IConvertible value and an unrelated
			// target, the default is returned unchanged.
			return returnValue;
		}
		#endregion
	}
}
