/*
 * Treats a DomainUpDown's value as the index of its selected item. Input is converted to an int on
 * the way in, and SelectedIndex is converted to the requested type on the way out.
 */
namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Windows.Forms;
	using System.Globalization;

	public class DomainUpDownPopulator: IPopulator
	{
		#region IPopulator Members

		void IPopulator.Populate(Control control, object value)
		{
			int index= 0;
			DomainUpDown domainControl= (control as DomainUpDown);
			if( value != null)
			{
				IConvertible convertible= value as IConvertible;
				if(convertible == null)
				{
					convertible= value.ToString();
				}
				index = convertible.ToInt32(CultureInfo.CurrentCulture);
			}
			// An out-of-range index, such as -1 or Items.Count, leaves the current selection
			// untouched.
			if(index >= 0 && index < domainControl.Items.Count)
			{
				domainControl.SelectedIndex= index;
			}
		}

		object IPopulator.Retreave(Control control, Type type)
		{
			return ((IConvertible)(control as DomainUpDown).SelectedIndex).ToType(type, CultureInfo.CurrentCulture);
		}
		#endregion
	}
}
