/*
 * Keeps the growable list of entries for a ProgramGroup and admits only ProgramGroupItem objects.
 * It forwards each operation to ListBase helpers, and the NotifyListBase overrides relay item
 * edits. A change anywhere in the list therefore reaches the owning group through its
 * subscription.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Zip.Sfx
{
	[ComVisible(false)]
	public class ProgramGroupItemList : NotifyListBase
	{
		#region Constructors / Destructor
		/// <summary>
		/// The constructors are internal, so only code in this assembly, such as ProgramGroup,
		/// creates these lists.
		/// </summary>
		internal ProgramGroupItemList() : base()
		{
		}

		internal ProgramGroupItemList( ProgramGroupItemList template ) : base( template )
		{
		}
		#endregion

		#region Public Methods
		[ComVisible(false)]
		public bool Contains( ProgramGroupItem value )
		{
			return this.ListContains( value );
		}

		[ComVisible(false)]
		public int IndexOf( ProgramGroupItem value )
		{
			return this.ListIndexOf( value );
		}
		#endregion

		#region Properties
		[ComVisible(false)]
		public ProgramGroupItem this[ int index ]
		{
			[ComVisible(false)]
			get
			{
				// Get-only; replace an entry with RemoveAt and Insert.
				return ( ProgramGroupItem )this.ListGetItem( index );
			}
		}

		[ComVisible(false)]
		public void RemoveAt( int index )
		{
			this.ListRemoveAt( index );
		}

		[ComVisible(false)]
		public void Insert( int index, ProgramGroupItem value )
		{
			this.ListInsert( index, value );
		}

		[ComVisible(false)]
		public void Remove( ProgramGroupItem value )
		{
			this.ListRemove( value );
		}

		[ComVisible(false)]
		public void Clear()
		{
			this.ListClear();
		}

		[ComVisible(false)]
		public int Add( ProgramGroupItem value )
		{
			return this.ListAdd( value );
		}

		[ComVisible(false)]
		public int Add( string description, string fileToOpen )
		{
			// Wraps the two strings in a new ProgramGroupItem and returns its position from
			// ListAdd.
			return this.ListAdd( new ProgramGroupItem( description, fileToOpen ) );		
		}

		[ComVisible(false)]
		public void AddRange(ProgramGroupItem[] values)
		{
			// A null array throws. Items are added one by one, so those before a failing item
			// remain.
			foreach( ProgramGroupItem item in values )
				this.Add( item );
		}
		#endregion

		#region ListBase Members
		[ComVisible(false)]
		public override bool IsFixedSize
		{
			[ComVisible(false)]
			get
			{
				return false;
			}
		}

		[ComVisible(false)]
		public override bool IsReadOnly
		{
			[ComVisible(false)]
			get
			{
				return false;
			}
		}

		protected override void OnValidate(object value)
		{
			base.OnValidate( value );

			// Null also fails this test and is rejected.
			if( ! ( value is ProgramGroupItem ) )
				throw new ArgumentException("Only ProgramGroupItem types can be added to a ProgramGroupItemList.", "value" );
		}
		#endregion
	}
}
