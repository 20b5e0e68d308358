/*
 * Builds, once in the static constructor, a table of built-in populator instances keyed by
 * PopulationHash codes. Lookups try the exact control and value pair first, then the control-wide
 * entry.
 */
namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Collections;
	using System.Windows.Forms;

	internal class StandartPopulatorsManager
	{
		/// <summary>
		/// Holds one populator instance per key; the same instance is shared by every control that
		/// resolves to that key.
		/// </summary>
		private static readonly Hashtable populators ;
		
		static StandartPopulatorsManager()
		{
			populators= new Hashtable();
			RegisterStandardPopulators();
		}

		public static IPopulator GetPopulator(Type controlType, Type valueType)
		{
			// Example: ListControl with Int32 hits the index populator, while ListControl with
			// String misses and falls to the control-wide ListControlPopulator.
			IPopulator populator = populators[
				PopulationHash.GetHashCode(controlType, valueType)] as IPopulator;
			if (populator == null)	
			{
				populator = populators[
					PopulationHash.GetHashCode(controlType, null)] as IPopulator;
			}
			return populator;
		}

		private static void RegisterPopulatorMultiple(Type controlType, Type[] valueTypes, Type populator)
		{
			foreach(Type valueType in valueTypes)
			{
				RegisterPopulator(controlType, valueType, populator);
			}
		}
		private static void RegisterPopulator(Type controlType, Type valueType, Type populator)
		{
			int hashCode= PopulationHash.GetHashCode(controlType, valueType);
			// A later registration with the same key replaces the earlier instance.
			populators[hashCode]= Activator.CreateInstance(populator);
		}

		private static void RegisterStandardPopulators()
		{
			#region Integers
			Type[] integerTypes = 
				new Type[]{typeof(int), typeof(short), typeof(long), 
							  typeof(uint), typeof(ushort), typeof(ulong) };
			#endregion

			#region Register checkbox populator
			// A null value type registers the control-wide entry, used for any value type that has
			// no specific match.
			RegisterPopulator(typeof(CheckBox), null, typeof(CheckBoxPopulator));
			#endregion
			#region Register listcontrols index populator
			RegisterPopulatorMultiple(typeof(ListControl), integerTypes, typeof(ListControlIndexPopulator));
			#endregion
			#region Register listcontrols populator
			RegisterPopulator( typeof(ListControl), null, typeof(ListControlPopulator));
			#endregion
			#region Register numericupdown populator
			RegisterPopulator( typeof(NumericUpDown), null, typeof(NumericUpDownPopulator));
			#endregion
			#region Register DomainUpDown populator
			RegisterPopulator( typeof(DomainUpDown), null, typeof(DomainUpDownPopulator));
			#endregion
		}
	}
}
