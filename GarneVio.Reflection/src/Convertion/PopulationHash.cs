/*
 * Describes one pairing of a control type and a value type with a populator, creating the
 * populator from its type on first use. Equality and the static hash helper both derive from the
 * two types, and StandartPopulatorsManager reuses the helper as its table key.
 */
namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Diagnostics;

	internal sealed class PopulationHash
	{

		private Type control;
		private Type instance;
		private Type populatorType;
		private IPopulator populator;

		public PopulationHash(Type control, Type instance, Type populator)
		{
			Trace.Assert(populator.GetInterface(typeof(IPopulator).Name) != null,
				"populator must support IPopulator interface");

			this.control= control;
			this.instance = instance;
			this.populatorType= populator;

		}

		public System.Type Control
		{
			get { return this.control; }
		}

		public System.Type Object
		{
			get { return this.instance; }
		}

		public System.Type PopulatorType
		{
			get { return this.populatorType; }
		}

		public GarneVio.Reflection.Convertion.IPopulator Populator
		{
			get
			{
				return populator??(populator= 
						Activator.CreateInstance(populatorType) as IPopulator);
			}
		}
		

		public override bool Equals(object obj)
		{
			if(obj is PopulationHash)
			{
				PopulationHash hash= obj as PopulationHash;
				return (this.Object.Equals(hash.Object) && this.Control.Equals(hash.Control));
			}
			return base.Equals (obj);
		}


		public override int GetHashCode()
		{
			return GetHashCode(control, instance);
		}

		/// <summary>
		/// Hashes the simple type names joined by "$$$", so ListControl with int hashes
		/// "ListControl$$$Int32". A null instance hashes the control name alone, giving a
		/// control-wide key. Namespaces are not part of the key.
		/// </summary>
		internal static int GetHashCode(Type control, Type instance)
		{
			if( instance != null )
			{
				string concat= control.Name+"$$$"+instance.Name;
				return concat.GetHashCode();
			}
			return control.Name.GetHashCode();

		}

	}
}
