/*
 * Generic populator that writes a value's ToString text into Control.Text. It reads Text back by
 * converting it to the requested type with the current culture.
 */
namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Windows.Forms;
	using System.Globalization;
	using System.Diagnostics;

	public class DefaultPopulator: IPopulator
	{

		#region IPopulator Members

		void IPopulator.Populate(Control control, object value)
		{
			Trace.Assert(control != null, "control must not be null");
			if (value == null)
			{
				control.Text= "";
			}
			else
			{
				control.Text= value.ToString();
			}
		}

		object IPopulator.Retreave(Control control, Type type)
		{
			Trace.Assert(control != null, "control must not be null");
			object value= null;
			// A null type returns null instead of attempting a conversion.
			if(type != null)
			{
				value = ((IConvertible) control.Text).ToType(type, CultureInfo.CurrentCulture);
			}
			return value;
		}
		#endregion
	}
}
