using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace GarneVio.Plugins
{
    /// <summary>
    /// Binds only the types a plugin writes into its serialized restore config, so that reading
    /// such a file builds no object of any other type.
    /// </summary>
    internal sealed class AllowedTypesSerializationBinder : SerializationBinder
    {
        private readonly Type[] allowedTypes;

        public AllowedTypesSerializationBinder(params Type[] allowedTypes)
        {
            this.allowedTypes = allowedTypes;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            string assemblySimpleName = new AssemblyName(assemblyName).Name;
            foreach (Type type in this.allowedTypes)
            {
                if (type.FullName == typeName && type.Assembly.GetName().Name == assemblySimpleName)
                    return type;
            }
            throw new SerializationException(String.Format("Type '{0}' of '{1}' is not expected in a restore config", typeName, assemblyName));
        }
    }
}
