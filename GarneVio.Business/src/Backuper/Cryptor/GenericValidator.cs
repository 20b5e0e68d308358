/*
 * Compares two byte arrays element by element; two nulls are equal.
 */
namespace GarneVio.Business.Backuper.Cryptor
{
    public static class GenericValidator
    {
        public static bool IsBytesEqual(byte[] first, byte[] second)
        {
            if (first == null || second == null || first.Length != second.Length)
            {
                // Reached with a null or a length mismatch, where only two nulls give true.
                return first == second;
            }

            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
