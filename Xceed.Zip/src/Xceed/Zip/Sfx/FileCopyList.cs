/*
 * Holds a growable list of FileCopy entries. Its members forward to ListBase helpers, and
 * OnValidate limits the contents to FileCopy objects. Because the base class hooks item change
 * events, editing a FileCopy's names raises the list's own change event.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Zip.Sfx
{
    [ComVisible( false )]
    public class FileCopyList : NotifyListBase
    {
        #region Constructors / Destructor
        internal FileCopyList()
            : base()
        {
        }

        internal FileCopyList( FileCopyList template )
            : base( template )
        {
        }
        #endregion

        #region Public Methods
        [ComVisible( false )]
        public bool Contains( FileCopy value )
        {
            return this.ListContains( value );
        }

        [ComVisible( false )]
        public int IndexOf( FileCopy value )
        {
            // Returns whatever position ListIndexOf produces, without conversion.
            return this.ListIndexOf( value );
        }
        #endregion

        #region Properties
        [ComVisible( false )]
        public FileCopy this[ int index ]
        {
            // There is no setter, so replacing an entry takes RemoveAt followed by Insert.
            [ComVisible( false )]
            get
            {
                return ( FileCopy )this.ListGetItem( index );
            }
        }

        [ComVisible( false )]
        public void RemoveAt( int index )
        {
            this.ListRemoveAt( index );
        }

        [ComVisible( false )]
        public void Insert( int index, FileCopy value )
        {
            this.ListInsert( index, value );
        }

        [ComVisible( false )]
        public void Remove( FileCopy value )
        {
            this.ListRemove( value );
        }

        [ComVisible( false )]
        public void Clear()
        {
            // Goes through ListClear, so NotifyListBase's OnClear detaches each item's handler and
            // raises the list's change event.
            this.ListClear();
        }

        [ComVisible( false )]
        public int Add( FileCopy value )
        {
            return this.ListAdd( value );
        }

        [ComVisible( false )]
        public int Add( string sourceFileName, string destinationFileName )
        {
            // Creates the FileCopy from the two names and returns its position from ListAdd.
            return this.ListAdd( new FileCopy( sourceFileName, destinationFileName ) );
        }

        [ComVisible( false )]
        public void AddRange( FileCopy[] values )
        {
            // A null array throws here. Elements are added one at a time, so a failure part way
            // through leaves the earlier ones in the list.
            foreach( FileCopy copy in values )
                this.Add( copy );
        }
        #endregion

        #region ListBase Members
        [ComVisible( false )]
        public override bool IsFixedSize
        {
            [ComVisible( false )]
            get
            {
                return false;
            }
        }

        [ComVisible( false )]
        public override bool IsReadOnly
        {
            [ComVisible( false )]
            get
            {
                return false;
            }
        }

        protected override void OnValidate( object value )
        {
            base.OnValidate( value );

            // The type test also rejects null.
            if( !( value is FileCopy ) )
                throw new ArgumentException( "Only FileCopy types can be added to a FileCopyList.", "value" );
        }
        #endregion
    }
}
