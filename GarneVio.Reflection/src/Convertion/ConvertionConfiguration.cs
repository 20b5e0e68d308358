/*
 * Holds static lookup tables of configured converters and populators, keyed by an integer hash of
 * a type pair. It answers lookups from ConvertationManager and PopulationManager, and a miss
 * returns null so the caller falls back to its own default.
 */
namespace GarneVio.Reflection.Convertion
{
	using System;
	using System.Collections;
	using System.Xml;

	public sealed class ConvertionConfiguration
	{
		
		private static Hashtable convertions= new Hashtable();
		
		private static Hashtable populations= new Hashtable();

		public ConvertionConfiguration(XmlNode configurationNode)
		{
		}

		internal static IConverter Converter(Type source, Type target)
		{
			// The table key is the combined int from ConvertionHash.GetHashCode, not a
			// ConvertionHash, so the entry's Equals override plays no part in the lookup.
			ConvertionHash hash = convertions[
				ConvertionHash.GetHashCode(source, target)] as ConvertionHash;
			if (hash != null)	
			{
				return hash.Converter;
			}
			return null;
		}

		internal static IPopulator Populator(Type control, Type instance)
		{
			PopulationHash hash = populations[
				PopulationHash.GetHashCode(control, instance)] as PopulationHash;
			if (hash != null)	
			{
				return hash.Populator;
			}
			return null;
		}

		internal static IEnumerator Convertions
		{
			get
			{
				return convertions.Values.GetEnumerator();
			}
		}

		internal static IEnumerator Populations
		{
			get
			{
				return populations.Values.GetEnumerator();
			}
		}
	}
}
