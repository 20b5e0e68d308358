/*
 * Flags choosing which members to reflect over: fields and/or properties, public and/or
 * non-public.
 */
using System;
using System.Runtime.CompilerServices;
using GarneVio.Reflection.Serialization;

namespace GarneVio.Reflection.Facade
{
    [Flags]
    public enum ReflectingMembers : short
    {
        Fields = 1,
        Properties = 2,
        Public = 4,
        NonPublic = 8,

		/// <summary>
		/// Default leaves properties out.
		/// </summary>
		Default = Fields | Public | NonPublic,
		All = Fields | Properties | Public | NonPublic,
		Private = NonPublic,
		Reflectable = All,
    }
}
