/*
 * Compares two arrays element by element with object.Equals, treating the same reference or two
 * nulls as equal and a single null as unequal.
 */
namespace GarneVio.Entities.Common
{
    public static class CompareHelper
    {
        public static bool AreEqual<TAnyType>(TAnyType[] array1, TAnyType[] array2)
        {
            if (array1 == array2) return true;
            if (array1 == null || array2 == null) return false;
            if (array1.Length != array2.Length) return false;
            for (int i = 0; i < array1.Length; i++)
            {
                if (!Equals(array1[i], array2[i])) return false;
            }
            return true;
        }
    }
}
