/*
 * Copies values into WinForms controls and back by choosing an IPopulator. An explicit populator
 * is used if given; otherwise a lookup walks from the control's type up through its base classes,
 * and the shared DefaultPopulator is the last resort. Populate infers the value type from the
 * value when none is passed.
 */
namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Windows.Forms;
	using System.Diagnostics;

	public sealed class PopulationManager
	{
		/// <summary>
		/// At each level the configured table is tried before the built-in one, and the walk stops
		/// at Control. Example: a ComboBox with an int finds no built-in entry for ComboBox, then
		/// matches ListControl with Int32 and gets ListControlIndexPopulator.
		/// </summary>
		private static IPopulator GetPopulator(Type controlType, Type valueType)
		{
			IPopulator populator = null;
			// With a null value type no table is consulted, so the walk reaches Control and
			// returns DefaultPopulator. A null value with no type therefore fills even a CheckBox
			// as text.
			if (controlType != null && valueType != null)
			{
				populator = GarneVio.Reflection.Convertion.ConvertionConfiguration.Populator(
					controlType, valueType);
				if(populator == null)
				{
					populator = StandartPopulatorsManager.GetPopulator(controlType, valueType);
				}
			}
			if(populator == null && controlType != typeof(Control))
			{
				populator = GetPopulator(controlType.BaseType, valueType);
			}
			if(populator == null)
			{
				populator = DefaultPopulator;
			}
			return populator;
		}

		public static readonly IPopulator DefaultPopulator= new DefaultPopulator();
		
		public static void Populate(Control control, object value)
		{
			Populate(control, value, null, null);
		}
		
		public static void Populate(Control control, object value, IPopulator populator)
		{
			Populate(control, value, populator, null);
		}
		
		public static void Populate(Control control, object value, Type type)
		{
			Populate(control, value, null, type);
		}
		
		public static void Populate(Control control, object value, IPopulator populator, Type type)
		{
			Trace.Assert(control != null, "control must not be null");
			if( populator== null)
			{
				if(type== null && value!= null)
				{
					type= value.GetType();
				}
				populator= GetPopulator(control.GetType(), type);
			}
			populator.Populate(control, value);
		}
		public static object Retreave(Control control, Type type)
		{
			return Retreave(control, type, null);
		}
		public static object Retreave(Control control, Type type, IPopulator populator)
		{
			Trace.Assert(control != null, "control must not be null");
			if(populator == null)
			{
				populator= GetPopulator(control.GetType(), type);
				if(populator== null)
				{
					populator= DefaultPopulator;
				}
			}
			return populator.Retreave(control, type);
		}
		
	}
}
