/*
 * Creates the object that an ObjectTypeSettings names, through its parameterless constructor
 * (public or not).
 */
using System;

namespace GarneVio.Client.Shared.Generic
{
    public static class GenericFactory
    {
        public static object Create(ObjectTypeSettings settings)
        {
            return Activator.CreateInstance(System.Type.GetType(settings.Type, true), true);
        }
    }
}
