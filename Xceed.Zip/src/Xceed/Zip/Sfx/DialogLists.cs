/*
 * Provides two fixed-length lists of user-facing text, one indexed by DialogMessages and one by
 * DialogStrings, each seeded from its own default array. Both follow the same rule: the enum value
 * cast to int is the slot number, so the default order must follow the enum order. Entries can be
 * read, replaced or blanked but not added or removed, only strings pass validation, and change
 * notification comes from the shared NotifyListBase.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.Utils.Collections;

namespace Xceed.Zip.Sfx
{
    /// <summary>
    /// Message texts, one entry per default message in a fresh list.
    /// </summary>
    [ComVisible( false )]
    public class DialogMessageList : NotifyListBase
    {
        #region Constructors / Destructor
        internal DialogMessageList()
            : base()
        {
            // Entries are added in array order, so DialogMessages value 0 selects "All files were
            // successfully unzipped." until it is replaced.
            foreach( string str in DefaultDialogMessages )
                this.InternalAdd( str );
        }

        internal DialogMessageList( DialogMessageList template )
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
        public DialogMessages IndexOf( string value )
        {
            // The found position is cast to DialogMessages unchecked, so a position that matches
            // no defined value is still returned.
            return ( DialogMessages )( this.ListIndexOf( value ) );
        }

        #endregion

        #region Properties
        #region Default String Resources
        /// <summary>
        /// Tokens in angle brackets, such as &lt;DestinationFolder&gt;, are stored literally, and
        /// nothing in this class replaces them. The empty entry still occupies a slot, so dropping
        /// it would shift every later message onto the wrong enum value.
        /// </summary>
        private static readonly string[] DefaultDialogMessages = new string[]
			{
				"All files were successfully unzipped.",
				"An error occured while unzipping. One or more files were not succesfully unzipped. The error code is <ErrorNumber>.",
				"Unable to create folder '<DestinationFolder>'.",
				"Welcome to the Xceed Zip Self-Extractor. This program will unzip some files onto your system.",
				"",
				"Select the folder where you want to unzip the files to.",
				"A password is required for file:",
				"This self-extracting zip file is part of a multidisk zip file. Please insert the last disk of the set.",
				"Please insert disk #<DiskNumber>.",
				"Are you sure you want to abort the unzipping process?",
				"Folder '<DestinationFolder>' does not exist. Do you want to create it?",
				"The file '<DestinationFile>' already exists. Do you want to overwrite it?",
				"Unzipping file:"
			};  
        #endregion

        [ComVisible( false )]
        public string this[ DialogMessages index ]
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
            // Blanks each message in place. The count and the enum mapping stay unchanged, and
            // only a later indexer set restores the text.
            for( int i = 0; i < this.Count; i++ )
                this[ ( DialogMessages )i ] = string.Empty;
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

            // Null also fails this test, so string.Empty is the way to blank a message.
            if( !( value is string ) )
                throw new ArgumentException( "Only string types can be added to a DialogMessageList.", "value" );
        }
        #endregion
    }

    /// <summary>
    /// Holds short captions and labels, built the same way as DialogMessageList but with its own
    /// default array and enum.
    /// </summary>
    [ComVisible( false )]
    public class DialogStringList : NotifyListBase
    {
        #region Constructors / Destructor
        internal DialogStringList()
            : base()
        {
            // With three defaults, the list length is 3 and the valid DialogStrings positions are
            // 0 through 2.
            foreach( string str in DefaultDialogStrings )
                this.InternalAdd( str );
        }

        internal DialogStringList( DialogStringList template )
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
        public DialogStrings IndexOf( string value )
        {
            // As with the message list, the position is cast to DialogStrings without a range
            // check.
            return ( DialogStrings )( this.ListIndexOf( value ) );
        }

        #endregion

        #region Properties
        #region Default String Resources
        // DO NOT ADD WITHOUT UPDATING THE ENUM
        private static readonly string[] DefaultDialogStrings = new string[]
			{
				"Overall progress:",
				"The Xceed Zip Self-Extractor",
				"Current destination folder:"
			};  
        #endregion

        [ComVisible( false )]
        public string this[ DialogStrings index ]
        {
            [ComVisible( false )]
            get
            {
                // The enum value is used directly as the position, so (DialogStrings)1 reads the
                // second default entry.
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
            // Keeps all three slots and sets each one to an empty string.
            for( int i = 0; i < this.Count; i++ )
                this[ ( DialogStrings )i ] = string.Empty;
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

            if( !( value is string ) )
                throw new ArgumentException( "Only string types can be added to a DialogStringList.", "value" );
        }
        #endregion
    }
}
