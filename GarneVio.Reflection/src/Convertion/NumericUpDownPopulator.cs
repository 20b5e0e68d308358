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
					if(Decimal.Round(convertible.ToDecimal(CultureInfo.CurrentCulture)) > (control as NumericUpDown).Maximum)
					{
						number= (control as NumericUpDown).Maximum;
					}
					else if(Decimal.Round(convertible.ToDecimal(CultureInfo.CurrentCulture)) < (control as NumericUpDown).Minimum)
					{
						number= (control as NumericUpDown).Minimum;
					}
					else
					{
						number = Decimal.Round(convertible.ToDecimal(CultureInfo.CurrentCulture));
					}
				}
				else
				{
					string groupSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator;
					string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
					decimal dec= Decimal.Parse( value.ToString().Replace(groupSeparator, string.Empty));
					if(dec > (control as NumericUpDown).Maximum)
					{
						number= (control as NumericUpDown).Maximum;
					}
					else if(dec < (control as NumericUpDown).Minimum)
					{
						number= (control as NumericUpDown).Minimum;
					}
					else
					{
						number= dec;
					}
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
