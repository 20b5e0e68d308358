/*
 * String arrays of component data; ExchangeVssWrapper reads component_affected_volumes only at
 * indexes below n_components.
 */
namespace GarneVio.ExchangeVssHelper
{
    public class VssExchangeMetadata
    {
        public string[] component_captions, component_names, component_fullpaths, component_logicalpaths;
        public string[] component_affected_volumes, component_affected_paths;
        public int n_components;
    }
}
