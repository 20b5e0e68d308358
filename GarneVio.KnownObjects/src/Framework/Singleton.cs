/*
 * Holds one shared T per closed generic type, built on first use through reflection on T's
 * non-public parameterless constructor. Derived code can install a given instance or have a fresh
 * one built.
 */
using System;
using System.Reflection;

namespace GarneVio.KnownObjects.Framework
{
    public class Singleton<T> where T : class
    {
        public static T Instance { get; private set; }

        static Singleton()
        {
            SetInstance(null);
        }

        protected Singleton()
        { }

        protected internal static void SetInstance(T newInstance)
        {
            if (newInstance == null)
            {
                ConstructorInfo nonPublicDefaultCtor = typeof(T).GetConstructor(
                    BindingFlags.NonPublic | BindingFlags.Instance, Type.DefaultBinder, Type.EmptyTypes, null
                    );

                // A type that has only public or parameterized constructors fails here; because
                // the static constructor makes this call, the failure surfaces as a
                // TypeInitializationException.
                if (nonPublicDefaultCtor == null)
                {
                    throw new NotSupportedException("Singleton type must have non public default constructor");
                }

                newInstance = nonPublicDefaultCtor.Invoke(new object[] { }) as T;
            }
            Instance = newInstance;
        }

        protected internal static void ResetInstance()
        {
            SetInstance(null);
        }
    }
}
