/*
 * Holds the base event arguments: an id value plus the property values of one row, which can be
 * enumerated, counted and searched by tag.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

using MAPI33;
using MAPI33.MapiTypes;
using MAPI33.MapiRestrictions;
using MAPI33.Helpers.EntryIds;

using __MAPI33__INTERNALS__;








namespace MAPI33.Helpers.Processors
{
	[Serializable()]
	public class ProcessObjectEventArgs: EventArgs, System.Collections.IEnumerable
	{
		private MAPI33.MapiTypes.Value[] Props;


		// for early binding
		public MAPI33.MapiTypes.Value Id;


		internal ProcessObjectEventArgs(MAPI33.MapiTypes.Value id, MAPI33.MapiTypes.Value[,] rows)
		{
			Id = id;

			// The array is sized by the column count, and only row 0 is copied, so any later rows
			// are ignored. Null rows give an empty array, and Count is then 0.
			Props = new Value [(rows == null) ? 0 : rows.GetLength (1)];
			for (int i = 0; rows != null && i < rows.GetLength (1); i ++)
				Props[i] = rows[0, i] as Value;
		}


		public bool Contains(Tags tag)
		{
			// Returns true when Property.FindProp finds a value for the tag in the copied row, and
			// false when it returns null.
			return Property.FindProp(Props, tag) == null ? false : true;
		}


		// late binding
		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			return Props.GetEnumerator();
		}


		public int Count
		{
			#region Editor Generated
			get
			{ 
				return Props.Length;
			}
			#endregion
		}
	}
}
