/*
 * Maps Outlook item fields to and from MAPI message properties. OutlookCommon reads the body text,
 * the public-strings "Keywords" named property and the companies named property from an IMessage
 * into its own members. It then hands the same message to its miscellaneous, reminder and contacts
 * parts so each can load its own fields. Writing goes the other way through Set, and the
 * miscellaneous part rewrites importance and sensitivity by deleting each property before setting
 * it again. Adjustable supplies an overridable hook that does nothing by default.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using MAPI33;
using MAPI33.MapiTypes;
using MAPI33.WellKnownValues;
using MAPI33.WellKnownGuids;

namespace MAPI33.Helpers.Outlook
{
  [Serializable]
  public class Adjustable
  {
    /// <summary>
    /// Empty by default, so derived classes opt in by overriding it.
    /// </summary>
    protected virtual void AdjustValues ( string n, Object p ) { }
  }
  [Serializable]
  public partial class OutlookCommon : Adjustable
  {
    internal string prefix;
    internal Hashtable props;
    public partial class CommonMiscellaneous : Adjustable
    {
      string prefix;
      Hashtable props;
      internal void ToIMessage ( IMessage message )
      {
        // Deleting first means a null Importance leaves the message with no importance property
        // rather than a stale one; a failed Set is swallowed, so the property then stays absent.
        Property.Delete ( message, Tags.PR_IMPORTANCE );
        if ( Importance != null )
          try { Property.Set ( message, MapiTypes.Value.Create ( Tags.PR_IMPORTANCE, (int)Importance ) ); }
          catch ( Exception e ) { }
        Property.Delete ( message, Tags.PR_SENSITIVITY );
        // Private true maps to PRIVATE and anything else to NONE, so sensitivity is rewritten on
        // every call unless the Set throws.
        PR_SENSITIVITY sensitivity = Private ? PR_SENSITIVITY.PRIVATE : PR_SENSITIVITY.NONE;
        if ( sensitivity != null )
          try { Property.Set ( message, MapiTypes.Value.Create ( Tags.PR_SENSITIVITY, (int)( Private ? PR_SENSITIVITY.PRIVATE : PR_SENSITIVITY.NONE )) ); }
          catch ( Exception e ) { }
      }
    }
    public partial class CommonContacts : Adjustable
    {
      string prefix;
      Hashtable props;

      internal void ToIMessage ( IMessage message )
      {
      }
    }
    public partial class CommonReminder : Adjustable
    {
      string prefix;
      Hashtable props;
      
    }
    internal CommonMiscellaneous miscellaneous;
    internal CommonReminder reminder;
    internal CommonContacts contacts;

    internal virtual void FromIMessage ( IMessage message )
    {
      Value value;
      Guid clsidPublicStrings = new Guid ( MAPINAMEIDGUIDS.PS_PUBLIC_STRINGS );

      value = null;
      // Each read needs a successful Get, a non-null value and no per-property error code; if any
      // check fails, the member keeps whatever value it had.
      if ( ( MAPI_E.SUCCESS == Property.Get ( message, Tags.PR_BODY_A, out value )) &&  value != null  &&  Property.IfError ( value ) == MAPI_E.SUCCESS )
        Notes = value.ToString ();
      
      value = null;
      if ( ( MAPI_E.SUCCESS == Property.Get ( message, new MAPINAMEIDString ( clsidPublicStrings, "Keywords", TagTypes.StringArray ), out value )) &&  value != null  &&  Property.IfError ( value ) == MAPI_E.SUCCESS )
        Categories = ( value as MapiStringArray ).Value;
      
      value = null;
      if ( ( MAPI_E.SUCCESS == Property.Get ( message, NamedProps.Outlook.Common.Companies, out value )) &&  value != null  &&  Property.IfError ( value ) == MAPI_E.SUCCESS )
        Companies = ( value as MapiStringArray ).Value;

      // These three parts are dereferenced without a null check, so they must be assigned before
      // FromIMessage runs.
      miscellaneous.FromIMessage ( message );
      reminder.FromIMessage ( message );
      contacts.FromIMessage ( message );
    }

    public CommonMiscellaneous Miscellaneous { get { return miscellaneous; } }
    public CommonReminder Reminder { get { return reminder; } }
    public CommonContacts Contacts { get { return contacts; } }

    public void Set ( IMessage message )
    {
      ToIMessage ( message );
    }
  }
}
