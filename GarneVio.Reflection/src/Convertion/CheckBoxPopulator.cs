/*
 * Moves a value into and out of a CheckBox's checked state. Input of any kind becomes a bool, and
 * the bool is converted back to the requested type.
 */
namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Windows.Forms;
	using System.Globalization;

	public class CheckBoxPopulator : IPopulator
	{
		#region IPopulator Members

		void IPopulator.Populate(Control control, object value)
		{
			bool boolean= false;
			if(value!= null)
			{
				IConvertible convertible= value as IConvertible;
				if(convertible == null)
				{
					// An object without IConvertible is converted through its ToString text, which
					// must then parse as a bool.
					convertible= value.ToString();
				}
				boolean = convertible.ToBoolean(CultureInfo.CurrentCulture);
			}
			(control as CheckBox).Checked= boolean;
		}

		object IPopulator.Retreave(Control control, Type type)
		{
			return ((IConvertible) (control as CheckBox).Checked).ToType(type, CultureInfo.CurrentCulture);
		}
		#endregion
	}
}
