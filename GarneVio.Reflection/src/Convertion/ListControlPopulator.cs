namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using GarneVio.Reflection.Facade;
	using System.Reflection;
	using System.Collections;
	using System.Globalization;

	public class ListControlPopulator: IPopulator
	{
		
		private const string ItemsPropertyName= "Items";

		#region IPopulator Members

		void IPopulator.Populate(Control control, object value)
		{
			ListControl listControl= (control as ListControl);
			//
			// try to get reflected object Items
			PropertyInfo itemsInfo= ReflectionFacade.GetPropertyInfo(listControl, ItemsPropertyName);
			if (itemsInfo != null)
			{
				//
				// we can assume this instrance is a IList instance
				// it does not have to be...
				object items= itemsInfo.GetValue(listControl, null);
				//
				// here were presume we get the items of the ListControl
				// enumerate them to compare the value and the selecteditem
				foreach(object item in items as IEnumerable)
				{
					if(listControl.GetItemText(item)== listControl.GetItemText(value))
					{
						//
						// use IList interface to get the actual index
						// we cannot rely on object.GetHashCode because
						// different class instantiation produce different hashCodes
						IList list= items as IList ;
						if(list!= null)
						{
							listControl.SelectedIndex= list.IndexOf(item);
							break;
						}
						else
						{
							listControl.SelectedValue= item;
							break;
						}
					}
				}
			}
			else
			{
				listControl.SelectedValue= value;
			}
			
		}

		object IPopulator.Retreave(Control control, Type type)
		{
			return ((IConvertible) (control as ListControl).Text).ToType(type, CultureInfo.CurrentCulture);
		}
		#endregion
	}

}
