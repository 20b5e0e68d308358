/*
 * Holds a fixed set of button captions, one slot per Buttons value, seeded from built-in defaults.
 * The indexer casts the enum to a position, so the order of the default array is the enum order.
 * Captions can be replaced or blanked but the list keeps its length, and the base class supplies
 * the change notification.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.Utils.Collections;

namespace Xceed.Zip.Sfx
{
    [ComVisible( false )]
    public class ButtonCaptionList : NotifyListBase
    {
        #region Constructors / Destructor
        internal ButtonCaptionList()
            : base()
        {
            // Fills one slot per default caption in array order, so a new list maps position 1 to
            // "&Cancel" until it is replaced.
            foreach( string str in DefaultButtonCaptions )
                this.InternalAdd( str );
        }

        internal ButtonCaptionList( ButtonCaptionList template )
            : base( template )
        {
        }
        #endregion

        #region Public Methods

        [ComVisible( false )]
        public bool Contains( string value )
        {
            return this.ListContains( value );
        }

        [ComVisible( false )]
        public Buttons IndexOf( string value )
        {
            // The integer position is cast to Buttons without a check, so a result outside the
            // defined enum values is returned as is.
            return ( Buttons )( this.ListIndexOf( value ) );
        }
        #endregion

        #region Properties
        #region Default String Resources
        private static readonly string[] DefaultButtonCaptions = new string[]
			{
				"&Ok",
				"&Cancel",
				"&Abort",
				"&Skip",
				"Al&ways skip",
				"&Yes",
				"&No",
				"A&ll",
				"N&one",
				"&Continue",
				"&Exit",
				"&Agree",
                "&Refuse"
			};     
        #endregion

        [ComVisible( false )]
        public string this[ Buttons index ]
        {
            [ComVisible( false )]
            get
            {
                return ( string )this.ListGetItem( ( int )index );
            }
            [ComVisible( false )]
            set
            {
                this.ListSetItem( ( int )index, value );
            }
        }

        [ComVisible( false )]
        public void Clear()
        {
            // Blanks every caption instead of removing it, which keeps the count and every
            // enum-to-position mapping intact.
            for( int i = 0; i < this.Count; i++ )
                this[ ( Buttons )i ] = string.Empty;
        }

        #endregion

        #region ListBase Members
        [ComVisible( false )]
        public override bool IsFixedSize
        {
            [ComVisible( false )]
            get
            {
                return true;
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

            // A null value fails this type test too and is rejected.
            if( !( value is string ) )
                throw new ArgumentException( "Only string types can be added to a ButtonCaptionList.", "value" );
        }
        #endregion
    }
}
