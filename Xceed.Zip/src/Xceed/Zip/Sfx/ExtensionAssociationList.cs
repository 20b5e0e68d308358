/*
 * Keeps a growable, editable list that accepts only ExtensionAssociation objects. Each public
 * member wraps a ListBase call. NotifyListBase hooks each inserted item's change event, so edits
 * to an association are reported by the list as well.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Zip.Sfx
{
    [ComVisible( false )]
    public class ExtensionAssociationList : NotifyListBase
    {
        #region Constructors / Destructor
        internal ExtensionAssociationList()
            : base()
        {
        }

        internal ExtensionAssociationList( ExtensionAssociationList template )
            : base( template )
        {
        }
        #endregion

        #region Public Methods
        [ComVisible( false )]
        public bool Contains( ExtensionAssociation value )
        {
            return this.ListContains( value );
        }

        [ComVisible( false )]
        public int IndexOf( ExtensionAssociation value )
        {
            // Comparison and the not-found result come from ListIndexOf, and the value is returned
            // without conversion.
            return this.ListIndexOf( value );
        }
        #endregion

        #region Properties
        [ComVisible( false )]
        public ExtensionAssociation this[ int index ]
        {
            // This indexer is read-only. To replace an entry, remove it and insert the new one at
            // the same position.
            [ComVisible( false )]
            get
            {
                return ( ExtensionAssociation )this.ListGetItem( index );
            }
        }

        [ComVisible( false )]
        public void RemoveAt( int index )
        {
            this.ListRemoveAt( index );
        }

        [ComVisible( false )]
        public void Insert( int index, ExtensionAssociation value )
        {
            this.ListInsert( index, value );
        }

        [ComVisible( false )]
        public void Remove( ExtensionAssociation value )
        {
            this.ListRemove( value );
        }

        [ComVisible( false )]
        public void Clear()
        {
            this.ListClear();
        }

        [ComVisible( false )]
        public int Add( ExtensionAssociation value )
        {
            return this.ListAdd( value );
        }

        [ComVisible( false )]
        public int Add( string extension, string application, string description )
        {
            // Builds a new association from the three strings and returns the position ListAdd
            // reports for it.
            return this.ListAdd( new ExtensionAssociation( extension, application, description ) );
        }

        [ComVisible( false )]
        public void AddRange( ExtensionAssociation[] values )
        {
            // A null array throws at the foreach. Each element goes through Add on its own, so if
            // one fails, the ones before it stay added.
            foreach( ExtensionAssociation ext in values )
                this.Add( ext );
        }
        #endregion

        #region ListBase Members
        [ComVisible( false )]
        public override bool IsFixedSize
        {
            [ComVisible( false )]
            get
            {
                // Unlike the caption and dialog lists, this list can grow and shrink.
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

            // Null fails this test as well as any other type, so a null entry is rejected.
            if( !( value is ExtensionAssociation ) )
                throw new ArgumentException( "Only ExtensionAssociation types can be added to a ExtensionAssociationList.", "value" );
        }
        #endregion
    }
}
