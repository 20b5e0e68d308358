/*
 * Converts a value to a target type by choosing a converter. An explicit converter is used if one
 * is passed, otherwise one configured for the exact source and target pair, otherwise the shared
 * DefaultConverter. All the shorter overloads feed the four-argument form.
 */
namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Text;

	public sealed class ConvertationManager
	{
		
		public static readonly IConverter DefaultConverter= new DefaultConverter();
		
		public static object Convert(object value, Type target)
		{
			return Convert(value, target, null, null);
		}

		public static object Convert(object value, Type target, IConverter converter)
		{
			return Convert(value, target, converter, null);
		}

		public static object Convert(object value, Type target, object @default)
		{
			return Convert(value, target, null, @default);
		}

		public static object Convert(object value, Type target, IConverter converter, object @default)
		{
			object returnValue= null;
			// A null value returns null without consulting any converter or the default.
			if(value!= null)
			{
				Type source= value.GetType();
				if(converter== null)
				{
					converter= 
						ConvertionConfiguration.Converter(source, target)?? 
						DefaultConverter;
				}
				returnValue= converter.Convert(value, target, @default);
			}
			return returnValue;
		}
	}
}
