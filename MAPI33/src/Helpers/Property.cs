namespace MAPI33.Helpers
{
    using System;
    using MAPI33.MapiErrors;
    using MAPI33.MapiProperties;
    using MAPI33.MapiTypes;

    using __VALUE = MAPI33.MapiTypes.Value;

    /// <summary>
    /// Helper functions for working with MAPI property values and tags.
    /// </summary>
    abstract public class Property
    {
        /// <summary>
        /// Finds the first occurrence of a property among an array of ROW-s in multiple rows.
        /// </summary>
        /// <param name="Rows">Multi-dim array of properties</param>
        /// <param name="RowNumber">Row number in the array</param>
        /// <param name="Tag">Property tag to find</param>
        /// <returns>Found value or null if not found</returns>
        public static Value FindProp(__VALUE[,] Rows, int RowNumber, Tags Tag)
        {
            int ColIndex = 0;
            if (Rows != null)
                for (; ColIndex < Rows.GetLength(1); ColIndex++)
                    if ((Rows[RowNumber, ColIndex] as Value) != null)
                        if ((Rows[RowNumber, ColIndex] as Value).PropTag == Tag)
                            return Rows[RowNumber, ColIndex] as Value;
            return null;
        }

        /// <summary>
        /// Finds the first occurrence of a property among an array of ROW-s in a single row.
        /// </summary>
        /// <param name="Values">Single-dim array of properties</param>
        /// <param name="Tag">Property tag to find</param>
        /// <returns>Found value or null if not found</returns>
        public static Value FindProp(__VALUE[] Values, Tags Tag)
        {
            int ColIndex = 0;
            if (Values != null)
                for (; ColIndex < Values.Length; ColIndex++)
                    if ((Values[ColIndex] as Value) != null)
                        if ((Values[ColIndex] as Value).PropTag == Tag)
                            return Values[ColIndex] as Value;
            return null;
        }

        /// <summary>
        /// Constructs a property tag from a PropertyType and PropertyID
        /// </summary>
        /// <param name="PropertyType">The property type</param>
        /// <param name="PropertyID">The property ID</param>
        public static Tags Tag(TagTypes PropertyType, ushort PropertyID)
        {
            return (Tags)(((uint)PropertyID << 16) | (ushort)PropertyType);
        }

        /// <summary>
        /// Returns just the PropertyID from a PropertyTag
        /// </summary>
        /// <param name="PropertyTag">The property tag</param>
        public static ushort Id(Tags PropertyTag)
        {
            return (ushort)((uint)PropertyTag >> 16);
        }

        /// <summary>
        /// Returns just the PropertyType from a PropertyTag
        /// </summary>
        /// <param name="PropertyTag">The property tag</param>
        public static TagTypes Type(Tags PropertyTag)
        {
            return (TagTypes)(ushort)((uint)PropertyTag);
        }

        /// <summary>
        /// Error() - returns an error code from a property value if the type of the property is PT_ERROR.
        ///     It's useful for nested properties - for example SORT_ORDEDR property consists of array of 
        ///     SORT_ORDERS.SORT_ORDER.Table(n).Column(m) value that can be PT_ERROR.
        /// </summary>
        /// <param name="Value">Value to check for error type and retun</param>
        /// <returns>Error code or S_OK</returns>
        public static Error IfError(Value Value)
        {
            return (Value != null && Type(Value.PropTag) == TagTypes.TypeError) ? (Value as MapiError).Value : Error.Success;
        }

        /// <summary>
        /// RFNVE - returns first non-error value
        /// </summary>
        /// <param name="Values">Arrays of values</param>
        /// <returns>First non-error value</returns>
        public static Value RFNEV(params Value[] Values)
        {
            if (Values != null)
                for (int Index = 0; Index < Values.Length; Index++)
                    if (Values[Index] as Value != null && (Type((Values[Index] as Value).PropTag) != TagTypes.TypeError || ((Values[Index] as Value) as MapiError).Value == Error.Success))
                        return Values[Index] as Value;

            return null;
        }
    }
}
