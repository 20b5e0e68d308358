/*
 * Sets a NumericUpDown from a number or text and reads its Value back in the requested type. Input
 * is clamped into the control's Minimum to Maximum range before it is assigned.
 */
namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Windows.Forms;
	using System.Globalization;

	public class NumericUpDownPopulator : IPopulator
	{
		#region IPopulator Members

		void IPopulator.Populate(Control control, object value)
		{
			decimal number= 0;
			if(value != null)
			{
				IConvertible convertible= value as IConvertible;
				if(convertible == null)
				{
					string groupSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator;
					string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
					//
					// comes as gut string
					string s = value.ToString().Replace( groupSeparator, decimalSeparator );
					convertible= s;
				}
				if((control as NumericUpDown).DecimalPlaces == 0)
				{
					// With no decimal places the value is rounded by Decimal.Round, which rounds
					// halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
					number = Decimal.Round(convertible.ToDecimal(CultureInfo.CurrentCulture));
				}
				else
				{
					string groupSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator;
					// With decimal places, the original value's text is parsed with the current
					// culture after its currency group separators are removed.
					number= Decimal.Parse( value.ToString().Replace(groupSeparator, string.Empty));
				}
			}
			(control as NumericUpDown).Value= Math.Max((control as NumericUpDown).Minimum, Math.Min((control as NumericUpDown).Maximum, number));
		}

		object IPopulator.Retreave(Control control, Type type)
		{
			return ((IConvertible) (control as NumericUpDown).Value).ToType(type, CultureInfo.CurrentCulture);
		}

		#endregion
	}
}
