/*
 * Marks a field or property to opt it in or out of reflection. It can also name converter and
 * populator types, which ReflectionFacade instantiates for that member.
 */
namespace GarneVio.Reflection.Facade
{
	using System;
	using System.Diagnostics;

	[AttributeUsage(AttributeTargets.Property|AttributeTargets.Field, AllowMultiple=false)]
	public sealed class MemberReflectableAttribute : Attribute
	{
		private Type converterType;
		private Type populatorType;
		/// <summary>
		/// Defaults to true; CanReflectMember also treats members without this attribute as
		/// reflectable.
		/// </summary>
		private bool reflectable= true;
		
		public MemberReflectableAttribute(bool reflectable)
		{
			this.reflectable = reflectable;
		}
		
		public bool Reflectable
		{
			get { return reflectable; }
		}
		
		public Type ConverterType
		{
			get { return converterType; }
			set 
			{
				//
				// check if the converter set implements the IConverter interface
				Trace.Assert(value.GetInterface(typeof(Reflection.Convertion.IConverter).Name) != null, "ConverterType must implement IConverter interface");
				converterType = value; 
			}
		}

		public Type PopulatorType
		{
			get { return populatorType; }
			set 
			{
				Trace.Assert(value.GetInterface(typeof(Reflection.Convertion.IPopulator).Name) != null, "PopulatorType must implement IPopulator interface");
				populatorType= value;
			}
		}
	}
}
