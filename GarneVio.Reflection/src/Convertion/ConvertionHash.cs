/*
 * Describes one source-to-target converter registration and creates the converter from its type on
 * first access to Converter. Equality and hashing depend only on the source and target types.
 */
namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Diagnostics;

	internal sealed class ConvertionHash 
	{
		
		private Type source;
		private Type target;
		private Type converterType;
		private IConverter converter;

		public ConvertionHash(Type source, Type target, Type converter)
		{
			Trace.Assert(converter.GetInterface(typeof(IConverter).Name) != null, "converter must support IConverter interface");

			this.source = source;
			this.target = target;
			this.converterType = converter;
		}

		public Type Source
		{
			get { return this.source; }
		}

		public Type Target
		{
			get { return this.target; }
		}

		public Type ConverterType
		{
			get { return this.converterType; }
		}

		public IConverter Converter
		{
			// Activator needs a public parameterless constructor; the instance is cached after the
			// first call and reused.
			get { return converter??(converter= Activator.CreateInstance(converterType) as IConverter); }
		}

		public override bool Equals(object obj)
		{
			if(obj is ConvertionHash)
			{
				ConvertionHash hash= obj as ConvertionHash;
				return (this.Source.Equals(hash.Source) && this.Target.Equals(hash.Target));
			}
			return base.Equals (obj);
		}


		public override int GetHashCode()
		{
			return GetHashCode(source, target);
		}

		internal static int GetHashCode(Type source, Type target)
		{
			// XOR is symmetric, so (string, int) and (int, string) produce the same value.
			return source.GetHashCode()^target.GetHashCode();
		}

		

	}
}
