/*
 * Treats an integer value as a ListControl's SelectedIndex; StandartPopulatorsManager registers it
 * for ListControl paired with each integer type.
 */
namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Windows.Forms;
	using System.Globalization;

	public class ListControlIndexPopulator: IPopulator
	{
		#region IPopulator Members

		void IPopulator.Populate(Control control, object value)
		{
			// A null value becomes -1, which clears the selection.
			int index= -1;
			if(value!= null)
			{
				IConvertible convertible= value as IConvertible;
				if(convertible == null)
				{
					convertible= value.ToString();
				}
				index= convertible.ToInt32(CultureInfo.CurrentCulture);
			}
			(control as ListControl).SelectedIndex= index;
		}

		object IPopulator.Retreave(Control control, Type type)
		{
			object returnValue= null;
			int index= (control as ListControl).SelectedIndex;
			// With nothing selected the result is null rather than a converted -1.
			if(index >= 0)
			{
				returnValue= ((IConvertible)index).ToType(type, CultureInfo.CurrentCulture);
			}
			return returnValue;
		}
		#endregion
	}
}
