/*
 * Maps a contact stored as a MAPI message onto a tree of helper objects and back again.
 * OutlookContact.FromIMessage lets the base class read first, then takes the file-as name, then
 * passes the same message to each sub-object so it can pull its own properties. Writing works per
 * sub-object: each ToIMessage deletes a property before it optionally sets it, so an unset field
 * removes the stored value. Every read uses one guard and otherwise keeps the field's current
 * value. Countries pass through RegionInfo, and the mailing address is whichever of home, business
 * or other the selector picks.
 */
using System;

using MAPI33.Helpers.Outlook;
using MAPI33.MapiTypes;	
using MAPI33.Extended;

namespace MAPI33.Helpers.Outlook 
{
	[Serializable]
	public sealed partial class OutlookContact : OutlookCommon
	{
		/// <summary>
		/// Each sub-object owns one slice of the contact's properties and reads it from the message
		/// handed down by FromIMessage. The public getters below return these same instances, so
		/// callers change the contact itself and never a copy.
		/// </summary>
		internal ContactAddresses addresses;
		internal ContactElectronicAddresses electronicaddresses;
		internal ContactPhoneNumbers phonenumbers;
		internal ContactGeneral general;
		internal ContactJob job;

		/// <summary>
		/// Reads in a fixed order: base properties, then FileAs, then addresses, electronic
		/// addresses, phone numbers, general information and job. Each part reads on its own. A
		/// property missing from the store leaves the matching member at its previous value and
		/// does not clear it, so reading into a reused object can mix old and new data.
		/// </summary>
		internal sealed override void FromIMessage(MAPI33.__MAPI33__INTERNALS__.IMessage message)
		{
			Value val = null;
			base.FromIMessage (message);

			val = null;
			// The three-part test guards every read in this document. A nonzero return from Get, a
			// null value, or a value that IfError flags as an error all cause that property to be
			// skipped.
			if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, MAPI33.NamedProps.Outlook.Contact.FileAs, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
				FileAs = val.ToString();

			addresses.FromIMessage(message);
			electronicaddresses.FromIMessage(message);
			phonenumbers.FromIMessage(message);
			general.FromIMessage(message);
			job.FromIMessage(message);

		}

		/// <summary>
		/// All five getters return the live sub-objects. Edits made through them are the state that
		/// later writes to the message will see.
		/// </summary>
		public ContactAddresses Addresses
		{
			get{return addresses;}
		}
		public ContactElectronicAddresses ElectronicAddresses
		{
			get{return electronicaddresses;}
		}
		public ContactPhoneNumbers Phones
		{
			get{return phonenumbers;}
		}
		public ContactGeneral GeneralInfo
		{
			get{return general;}
		}
		public ContactJob Job
		{
			get{return job;}
		}

		#region HelperClassesImplementation

		public partial class ContactAddresses : Adjustable
		{
			/// <summary>
			/// The numbers are written unchanged as the mailing-address selector and read back with
			/// a plain cast. A stored number outside 0 to 3 therefore becomes an enum value with no
			/// name, and MailingAddress returns null for it.
			/// </summary>
			[Serializable]
			public enum MailingAddressTypes
			{
				None       = 0,
				Home       = 1,
				Business   = 2,
				Other      = 3
			}
			private string prefix;
			private System.Collections.Hashtable props;
			/// <summary>
			/// The three address objects are filled part by part from the message. When one is
			/// selected, it is also the source of the generic mailing properties.
			/// </summary>
			private ContactAddress business;
			private ContactAddress home;
			private ContactAddress other;

			#region MainPropertiesByMAPI

			/// <summary>
			/// Reads the selector, then each part of the business, home and other addresses.
			/// Business parts come from named properties. Home and other parts use the standard
			/// PR_HOME_ADDRESS_* and PR_OTHER_ADDRESS_* tags, except the country code, which is a
			/// named property for all three. For the country, only the two-letter code is read. The
			/// country name and the combined address text that ToIMessage writes are not consulted
			/// here.
			/// </summary>
			internal void FromIMessage(MAPI33.__MAPI33__INTERNALS__.IMessage message)
			{
				Value val = null;
				// The selector must come back as a MapiInt32 for this cast to succeed. Example: a
				// stored 3 becomes MailingAddressTypes.Other.
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, MAPI33.NamedProps.Outlook.Contact.MailingAddressSelector, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					MailingAddressType = (MailingAddressTypes)((MapiInt32)val).Value;

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressCity, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					business.City = val.ToString();

				// The RegionInfo constructor throws for a code it does not recognise. The empty
				// catch then leaves business.Country at its previous value, and the remaining
				// parts are still read.
				try
				{
					val = null;
					// A code such as "DE" becomes the RegionInfo for that region. ToIMessage later
					// takes both the English name and the two-letter code from that single object.
					if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressCountryCode, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
						business.Country = new System.Globalization.RegionInfo(val.ToString());
				}
				catch(Exception){}

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressPostalCode, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					business.PostalCode = val.ToString();

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressState, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					business.State = val.ToString();

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressStreet, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					business.Street = val.ToString();

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressPostOfficeBox, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					business.PostOfficeBox = val.ToString();
				//---

				val = null;
				// From here on, home parts are read from standard tags, unlike the named business
				// properties above. These tags must match the ones ToIMessage writes, or values
				// will not survive a round trip.
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_HOME_ADDRESS_CITY_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					home.City = val.ToString();

				// As for business, an unrecognised home country code is swallowed and home.Country
				// keeps its previous value.
				try
				{
					val = null;
					if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, MAPI33.NamedProps.Outlook.Contact.HomeAddressCountryCode, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
						home.Country = new System.Globalization.RegionInfo(val.ToString());
				}
				catch(Exception){}

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_HOME_ADDRESS_POSTAL_CODE_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					home.PostalCode = val.ToString();

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_HOME_ADDRESS_STATE_OR_PROVINCE_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					home.State = val.ToString();

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_HOME_ADDRESS_STREET_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					home.Street = val.ToString();

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_HOME_ADDRESS_POST_OFFICE_BOX_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					home.PostOfficeBox = val.ToString();
				//---

				val = null;
				// The other address follows the same tag scheme as home: standard tags for the
				// text parts and a named property for the country code.
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_OTHER_ADDRESS_CITY_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					other.City = val.ToString();

				try
				{
					val = null;
					if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, MAPI33.NamedProps.Outlook.Contact.OtherAddressCountryCode, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
						other.Country = new System.Globalization.RegionInfo(val.ToString());
				}
				catch(Exception){}

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_OTHER_ADDRESS_POSTAL_CODE_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					other.PostalCode = val.ToString();

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_OTHER_ADDRESS_STATE_OR_PROVINCE_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					other.State = val.ToString();

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_OTHER_ADDRESS_STREET_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					other.Street = val.ToString();

				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_OTHER_ADDRESS_POST_OFFICE_BOX_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					other.PostOfficeBox = val.ToString();
			}

			/// <summary>
			/// Writes the selector first. Then, for business, home and other, it writes the
			/// combined text from ToString, city, country name, country code, postal code, state,
			/// street and post office box. Each property is removed before its optional Set, so a
			/// null part or a failing Set leaves the property absent rather than stale. Last, it
			/// rewrites the generic mailing properties from the selected address, or clears them
			/// all when none is selected.
			/// </summary>
			internal void ToIMessage(MAPI33.__MAPI33__INTERNALS__.IMessage message)
			{
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.MailingAddressSelector);
				// None is represented by the selector being absent, not by a stored 0. On the next
				// read, FromIMessage then keeps whatever MailingAddressType the object already
				// held.
				if(MailingAddressType != MailingAddressTypes.None)
				{
					try
					{
						// The enum is stored as its integer. Example: Business is written as 2,
						// and FromIMessage turns that 2 back into Business.
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.MailingAddressSelector, Value.Create(MAPI33.NamedProps.Outlook.Contact.MailingAddressSelector, (int)MailingAddressType));
					}
					catch(Exception){}
				}
				//---
				
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddress);
				// The combined text produced by ContactAddress.ToString goes into the named
				// business address property. A null result leaves the property deleted.
				if(business.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddress, Value.Create(MAPI33.NamedProps.Outlook.Contact.BusinessAddress, business.ToString()));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressCity);
				if(business.City != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressCity, Value.Create(MAPI33.NamedProps.Outlook.Contact.BusinessAddressCity, business.City));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressCountry);
				// The country name and the country code both come from the same RegionInfo, so the
				// stored name and code always describe one region.
				if(business.Country != null && business.Country.EnglishName != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressCountry, Value.Create(MAPI33.NamedProps.Outlook.Contact.BusinessAddressCountry, business.Country == null ? null : business.Country.EnglishName));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressCountryCode);
				// The two-letter code is the only country value that FromIMessage reads back. It
				// is therefore the part of the country that survives a round trip.
				if(business.Country != null && business.Country.TwoLetterISORegionName != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressCountryCode, Value.Create(MAPI33.NamedProps.Outlook.Contact.BusinessAddressCountryCode, business.Country == null ? null : business.Country.TwoLetterISORegionName));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressPostalCode);
				if(business.PostalCode != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressPostalCode, Value.Create(MAPI33.NamedProps.Outlook.Contact.BusinessAddressPostalCode, business.PostalCode));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressState);
				if(business.State != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressState, Value.Create(MAPI33.NamedProps.Outlook.Contact.BusinessAddressState, business.State));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressStreet);
				if(business.Street != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressStreet, Value.Create(MAPI33.NamedProps.Outlook.Contact.BusinessAddressStreet, business.Street));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressPostOfficeBox);
				if(business.PostOfficeBox != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.BusinessAddressPostOfficeBox, Value.Create(MAPI33.NamedProps.Outlook.Contact.BusinessAddressPostOfficeBox, business.PostOfficeBox));
					}
					catch(Exception){}
				}
				//---
				
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.HomeAddress);
				// The combined home address goes to a named property, while the individual home
				// parts below go to standard tags.
				if(home.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.HomeAddress, Value.Create(MAPI33.NamedProps.Outlook.Contact.HomeAddress, home.ToString()));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_HOME_ADDRESS_CITY_A);
				// Home parts use the Set overload that takes only the created value. Named
				// properties, as for business, also pass the property name.
				if(home.City != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_HOME_ADDRESS_CITY_A, home.City));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_HOME_ADDRESS_COUNTRY_A);
				// The home country name goes to a standard tag and its code to a named property.
				// Each is removed and set independently, but both are derived from home.Country.
				if(home.Country != null && home.Country.EnglishName != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_HOME_ADDRESS_COUNTRY_A, home.Country == null ? null : home.Country.EnglishName));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.HomeAddressCountryCode);
				if(home.Country != null && home.Country.TwoLetterISORegionName != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.HomeAddressCountryCode, Value.Create(MAPI33.NamedProps.Outlook.Contact.HomeAddressCountryCode, home.Country == null ? null : home.Country.TwoLetterISORegionName));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_HOME_ADDRESS_POSTAL_CODE_A);
				if(home.PostalCode != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_HOME_ADDRESS_POSTAL_CODE_A, home.PostalCode));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_HOME_ADDRESS_STATE_OR_PROVINCE_A);
				if(home.State != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_HOME_ADDRESS_STATE_OR_PROVINCE_A, home.State));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_HOME_ADDRESS_STREET_A);
				if(home.Street != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_HOME_ADDRESS_STREET_A, home.Street));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_HOME_ADDRESS_POST_OFFICE_BOX_A);
				if(home.PostOfficeBox != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_HOME_ADDRESS_POST_OFFICE_BOX_A, home.PostOfficeBox));
					}
					catch(Exception){}
				}
				//---
				
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.OtherAddress);
				// The other address is written exactly like home: its combined text under a named
				// property, and its parts under PR_OTHER_ADDRESS_* tags plus a named country code.
				if(other.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.OtherAddress, Value.Create(MAPI33.NamedProps.Outlook.Contact.OtherAddress, other.ToString()));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_OTHER_ADDRESS_CITY_A);
				if(other.City != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_OTHER_ADDRESS_CITY_A, other.City));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_OTHER_ADDRESS_COUNTRY_A);
				if(other.Country != null && other.Country.EnglishName != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_OTHER_ADDRESS_COUNTRY_A, other.Country == null ? null : other.Country.EnglishName));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.OtherAddressCountryCode);
				if(other.Country != null && other.Country.TwoLetterISORegionName != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.OtherAddressCountryCode, Value.Create(MAPI33.NamedProps.Outlook.Contact.OtherAddressCountryCode, other.Country == null ? null : other.Country.TwoLetterISORegionName));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_OTHER_ADDRESS_POSTAL_CODE_A);
				if(other.PostalCode != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_OTHER_ADDRESS_POSTAL_CODE_A, other.PostalCode));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_OTHER_ADDRESS_STATE_OR_PROVINCE_A);
				if(other.State != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_OTHER_ADDRESS_STATE_OR_PROVINCE_A, other.State));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_OTHER_ADDRESS_STREET_A);
				if(other.Street != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_OTHER_ADDRESS_STREET_A, other.Street));
					}
					catch(Exception){}
				}
				//---

				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_OTHER_ADDRESS_POST_OFFICE_BOX_A);
				if(other.PostOfficeBox != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_OTHER_ADDRESS_POST_OFFICE_BOX_A, other.PostOfficeBox));
					}
					catch(Exception){}
				}
				//---

				if((int)MailingAddressType == 0)
				{
					//we need to delete the exist one if exists
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_COUNTRY_A);
					// Together with the country removal just above, these calls clear all eight
					// generic mailing properties when no address is selected. This includes the
					// combined postal address, so none of them can keep an earlier address.
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.MailingAddressCountryCode);
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_LOCALITY_A);
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_POSTAL_CODE_A);
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_STATE_OR_PROVINCE_A);
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_STREET_ADDRESS_A);
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_POST_OFFICE_BOX_A);
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_POSTAL_ADDRESS_A);
				}
				else
				{
					//we need to delete the exist one if exists
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_POSTAL_ADDRESS_A);
					// MailingAddress returns the home, business or other instance itself, so the
					// generic properties become copies of that address's parts. Example: with
					// MailingAddressType set to Home, home.City goes to PR_LOCALITY_A and
					// home.Street to PR_STREET_ADDRESS_A.
					if(MailingAddress.ToString() != null)
					{
						try
						{
							MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_POSTAL_ADDRESS_A, MailingAddress.ToString()));
						}
						catch(Exception){}
					}
					//---

					//we need to delete the exist one if exists
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_LOCALITY_A);
					if(MailingAddress.City != null)
					{
						try
						{
							MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_LOCALITY_A, MailingAddress.City));
						}
						catch(Exception){}
					}
					//---

					//we need to delete the exist one if exists
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_COUNTRY_A);
					if(MailingAddress.Country != null && MailingAddress.Country.EnglishName != null)
					{
						try
						{
							MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_COUNTRY_A, MailingAddress.Country == null ? null : MailingAddress.Country.EnglishName));
						}
						catch(Exception){}
					}
					//---

					//we need to delete the exist one if exists
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.MailingAddressCountryCode);
					// The mailing country code is a named property, while the mailing country name
					// uses the standard PR_COUNTRY_A tag. Both come from the selected address's
					// RegionInfo.
					if(MailingAddress.Country != null && MailingAddress.Country.TwoLetterISORegionName != null)
					{
						try
						{
							MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.MailingAddressCountryCode, Value.Create(MAPI33.NamedProps.Outlook.Contact.MailingAddressCountryCode, MailingAddress.Country == null ? null : MailingAddress.Country.TwoLetterISORegionName));
						}
						catch(Exception){}
					}
					//---

					//we need to delete the exist one if exists
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_POSTAL_CODE_A);
					if(MailingAddress.PostalCode != null)
					{
						try
						{
							MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_POSTAL_CODE_A, MailingAddress.PostalCode));
						}
						catch(Exception){}
					}
					//---

					//we need to delete the exist one if exists
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_STATE_OR_PROVINCE_A);
					if(MailingAddress.State != null)
					{
						try
						{
							MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_STATE_OR_PROVINCE_A, MailingAddress.State));
						}
						catch(Exception){}
					}
					//---

					//we need to delete the exist one if exists
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_STREET_ADDRESS_A);
					if(MailingAddress.Street != null)
					{
						try
						{
							MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_STREET_ADDRESS_A, MailingAddress.Street));
						}
						catch(Exception){}
					}
					//---

					//we need to delete the exist one if exists
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_POST_OFFICE_BOX_A);
					if(MailingAddress.PostOfficeBox != null)
					{
						try
						{
							MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_POST_OFFICE_BOX_A, MailingAddress.PostOfficeBox));
						}
						catch(Exception){}
					}
				}
			}
			#endregion // MainPropertiesByMapi

			#region PublicProps
			/// <summary>
			/// These getters return the address objects themselves. ToIMessage writes whatever
			/// state they hold at the moment it is called.
			/// </summary>
			public ContactAddress BusinessAddress
			{
				get{return business;}
			}
			public ContactAddress HomeAddress
			{
				get{return home;}
			}
			public ContactAddress OtherAddress
			{
				get{return other;}
			}
			/// <summary>
			/// Switches on MailingAddressType and returns the matching address object itself, not a
			/// copy, so editing the result edits that address. None, or any number outside the
			/// enum's named values, falls through to null.
			/// </summary>
			public ContactAddress MailingAddress
			{
				get
				{
					switch(MailingAddressType)
					{
						case MailingAddressTypes.Home:
							return home;
						case MailingAddressTypes.Business:
							return business;
						case MailingAddressTypes.Other:
							return other;
					}
					return null;
				}
			}
			#endregion // PublicProps

			#region HelperClasses
			public class ContactAddress : Adjustable
			{
				private string prefix;
				private System.Collections.Hashtable props;
			}
			#endregion // HelperClasses
		}

		/// <summary>
		/// Holds three e-mail entries and one NetMeeting entry. They are exposed through read-only
		/// getters that return the instances themselves.
		/// </summary>
		public class ContactElectronicAddresses : Adjustable
		{
			private string prefix;
			private System.Collections.Hashtable props;
			private ContactEmail email1;
			private ContactEmail email2;
			private ContactEmail email3;
			private ContactNetMeeting netmeeting;
			private int currentNMS;


			#region PublicProps
			public ContactEmail Email1Address
			{
				get{return email1;}
			}
			public ContactEmail Email2Address
			{
				get{return email2;}
			}
			public ContactEmail Email3Address
			{
				get{return email3;}
			}
			public ContactNetMeeting NetMeetingAddress
			{
				get{return netmeeting;}
			}
			#endregion // PublicProps

			#region HelperClasses
			public class ContactEmail : Adjustable
			{
				private string prefix;
				private System.Collections.Hashtable props;
			}
			public class ContactNetMeeting : Adjustable
			{
				private string prefix;
				private System.Collections.Hashtable props;
			}
			#endregion // HelperClasses
		}

		/// <summary>
		/// Holds nineteen phone numbers, one per slot, plus the selector of chosen phone types.
		/// Each slot pairs with exactly one standard tag, and reading and writing use the same
		/// pairing.
		/// </summary>
		public class ContactPhoneNumbers : Adjustable
		{
			private string prefix;
			private System.Collections.Hashtable props;
			private ContactPhoneNumber assistant;
			private ContactPhoneNumber business;
			private ContactPhoneNumber business2;
			private ContactPhoneNumber businessfax;
			private ContactPhoneNumber callback;
			private ContactPhoneNumber car;
			private ContactPhoneNumber company;
			private ContactPhoneNumber home;
			private ContactPhoneNumber home2;
			private ContactPhoneNumber homefax;
			private ContactPhoneNumber isdn;
			private ContactPhoneNumber mobile;
			private ContactPhoneNumber other;
			private ContactPhoneNumber otherfax;
			private ContactPhoneNumber pager;
			private ContactPhoneNumber primary;
			private ContactPhoneNumber radio;
			private ContactPhoneNumber telex;
			private ContactPhoneNumber ttytdd;
			private ContactPhoneType types;

			#region MainPropertiesByMapi
			/// <summary>
			/// Reads the type selector first, then each number from its standard tag, passing the
			/// stored text to that number's FromString. A missing or errored property leaves that
			/// number untouched.
			/// </summary>
			internal void FromIMessage(MAPI33.__MAPI33__INTERNALS__.IMessage message)
			{
				Value val = null;

				// The selector read touches only the type array, so it is independent of the
				// numbers that follow.
				types.FromIMessage(message);

				//----
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_ASSISTANT_TELEPHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					assistant.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_OFFICE_TELEPHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					business.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_OFFICE2_TELEPHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					business2.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_BUSINESS_FAX_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					businessfax.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_CALLBACK_TELEPHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					callback.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_CAR_TELEPHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					car.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_COMPANY_MAIN_PHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					company.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_HOME_TELEPHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					home.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_HOME2_TELEPHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					home2.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_HOME_FAX_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					homefax.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_ISDN_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					isdn.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_MOBILE_TELEPHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					mobile.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_OTHER_TELEPHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					other.FromString(val.ToString());
				val = null;
				// The otherfax slot reads PR_PRIMARY_FAX_NUMBER_A, and ToIMessage writes it to the
				// same tag. OtherFaxNumber and that tag therefore always refer to one value.
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_PRIMARY_FAX_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					otherfax.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_PAGER_TELEPHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					pager.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_PRIMARY_TELEPHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					primary.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_RADIO_TELEPHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					radio.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_TELEX_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					telex.FromString(val.ToString());
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_TTYTDD_PHONE_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					ttytdd.FromString(val.ToString());
			}
			/// <summary>
			/// Writes the selector first, then each number under the same tag that FromIMessage
			/// reads it from. A number whose ToString returns null ends with its property removed,
			/// because the delete runs before the null check.
			/// </summary>
			internal void ToIMessage(MAPI33.__MAPI33__INTERNALS__.IMessage message)
			{
				types.ToIMessage(message);

				//----
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_ASSISTANT_TELEPHONE_NUMBER_A);
				// Every slot follows this pattern: delete, then set only a non-null ToString. An
				// exception from Set is caught, so the remaining numbers are still written.
				if(assistant.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_ASSISTANT_TELEPHONE_NUMBER_A, assistant.ToString()));
					}
					catch(Exception){}
				} //---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_OFFICE_TELEPHONE_NUMBER_A);
				if(business.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_OFFICE_TELEPHONE_NUMBER_A, business.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_OFFICE2_TELEPHONE_NUMBER_A);
				if(business2.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_OFFICE2_TELEPHONE_NUMBER_A, business2.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_BUSINESS_FAX_NUMBER_A);
				if(businessfax.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_BUSINESS_FAX_NUMBER_A, businessfax.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_CALLBACK_TELEPHONE_NUMBER_A);
				if(callback.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_CALLBACK_TELEPHONE_NUMBER_A, callback.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_CAR_TELEPHONE_NUMBER_A);
				if(car.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_CAR_TELEPHONE_NUMBER_A, car.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_COMPANY_MAIN_PHONE_NUMBER_A);
				if(company.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_COMPANY_MAIN_PHONE_NUMBER_A, company.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_HOME_TELEPHONE_NUMBER_A);
				if(home.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_HOME_TELEPHONE_NUMBER_A, home.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_HOME2_TELEPHONE_NUMBER_A);
				if(home2.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_HOME2_TELEPHONE_NUMBER_A, home2.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_HOME_FAX_NUMBER_A);
				if(homefax.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_HOME_FAX_NUMBER_A, homefax.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_ISDN_NUMBER_A);
				if(isdn.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_ISDN_NUMBER_A, isdn.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_MOBILE_TELEPHONE_NUMBER_A);
				if(mobile.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_MOBILE_TELEPHONE_NUMBER_A, mobile.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_OTHER_TELEPHONE_NUMBER_A);
				if(other.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_OTHER_TELEPHONE_NUMBER_A, other.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_PRIMARY_FAX_NUMBER_A);
				if(otherfax.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_PRIMARY_FAX_NUMBER_A, otherfax.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_PAGER_TELEPHONE_NUMBER_A);
				if(pager.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_PAGER_TELEPHONE_NUMBER_A, pager.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_PRIMARY_TELEPHONE_NUMBER_A);
				if(primary.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_PRIMARY_TELEPHONE_NUMBER_A, primary.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_RADIO_TELEPHONE_NUMBER_A);
				if(radio.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_RADIO_TELEPHONE_NUMBER_A, radio.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_TELEX_NUMBER_A);
				if(telex.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_TELEX_NUMBER_A, telex.ToString()));
					}
					catch(Exception){}
				}//---
				//we need to delete the exist one if exists
				MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, Tags.PR_TTYTDD_PHONE_NUMBER_A);
				if(ttytdd.ToString() != null)
				{
					try
					{
						MAPI33.__MAPI33__INTERNALS__.Property.Set(message, Value.Create(Tags.PR_TTYTDD_PHONE_NUMBER_A, ttytdd.ToString()));
					}
					catch(Exception){}
				}//---
			}

			#endregion // MainPropertiesByMapi

			#region PublicProps
			public ContactPhoneNumber AssistantPhoneNumber
			{
				get{return assistant;}
			}
			public ContactPhoneNumber BusinessPhoneNumber
			{
				get{return business;}
			}
			public ContactPhoneNumber Business2PhoneNumber
			{
				get{return business2;}
			}
			public ContactPhoneNumber BusinessFaxNumber
			{
				get{return businessfax;}
			}
			public ContactPhoneNumber CallbackPhoneNumber
			{
				get{return callback;}
			}
			public ContactPhoneNumber CarPhoneNumber
			{
				get{return car;}
			}
			public ContactPhoneNumber CompanyPhoneNumber
			{
				get{return company;}
			}
			public ContactPhoneNumber HomePhoneNumber
			{
				get{return home;}
			}
			public ContactPhoneNumber Home2PhoneNumber
			{
				get{return home2;}
			}
			public ContactPhoneNumber HomeFaxNumber
			{
				get{return homefax;}
			}
			public ContactPhoneNumber ISDNNumber
			{
				get{return isdn;}
			}
			public ContactPhoneNumber MobilePhoneNumber
			{
				get{return mobile;}
			}
			public ContactPhoneNumber OtherPhoneNumber
			{
				get{return other;}
			}
			/// <summary>
			/// OtherFaxNumber exposes the otherfax slot, which is stored under
			/// PR_PRIMARY_FAX_NUMBER_A.
			/// </summary>
			public ContactPhoneNumber OtherFaxNumber
			{
				get{return otherfax;}
			}
			public ContactPhoneNumber PagerNumber
			{
				get{return pager;}
			}
			public ContactPhoneNumber PrimaryPhoneNumber
			{
				get{return primary;}
			}
			public ContactPhoneNumber RadioPhoneNumber
			{
				get{return radio;}
			}
			public ContactPhoneNumber TelexNumber
			{
				get{return telex;}
			}
			public ContactPhoneNumber TTYTDDPhoneNumber
			{
				get{return ttytdd;}
			}
			/// <summary>
			/// Gives callers the indexer over the four selected types. ToIMessage writes these
			/// together with the numbers.
			/// </summary>
			public ContactPhoneType MainPhoneTypes
			{
				get{return types;}
			}
			#endregion // PublicProps

			#region HelperClasses
			/// <summary>
			/// These numbers are stored unchanged in the selector array. Reading casts any stored
			/// integer to this enum, so a number not listed here still produces a value without an
			/// error.
			/// </summary>
			[Serializable]
			public enum PhoneTypes
			{
				TTYTDD       = 14923,
				Telex        = 14892,
				Radio        = 14877,
				Primary      = 14874,
				Pager        = 14881,
				OtherFax     = 14883,
				Mobile       = 14876,
				ISDN         = 14893,
				HomeFax      = 14885,
				Home2        = 14895,
				Home         = 14857,
				Company      = 14935,
				Car          = 14878,
				BusinessFax  = 14884,
				Business2    = 14875,
				Business     = 14856,
				Assistant    = 14894,
				Other        = 14879,
				Callback     = 14850
			}
			/// <summary>
			/// Wraps the six-entry integer array kept in the selector property. Only entries 2 to 5
			/// are visible through the indexer. Entries 0 and 1 form a header that FromIMessage
			/// checks and ToIMessage writes back as held.
			/// </summary>
			public class ContactPhoneType : Adjustable
			{
				/// <summary>
				/// Slots 0 and 1 hold the header pair the reader expects, 2 and 0x8080. Slots 2 to
				/// 5 hold the four chosen phone types.
				/// </summary>
				private int[] selectedphonetypes;
				/// <summary>
				/// Public index n from 0 to 3 maps to array slot n + 2. For example, index 0 reads
				/// slot 2 and index 3 reads slot 5. Any other n throws ArgumentOutOfRangeException
				/// before the array is touched.
				/// </summary>
				public PhoneTypes this[int n]
				{
					get{if(n < 0 || n >= 4)throw new System.ArgumentOutOfRangeException("Index out of range."); return (PhoneTypes)this.selectedphonetypes[n+2];}
					set{if(n < 0 || n >= 4)throw new System.ArgumentOutOfRangeException("Index out of range."); this.selectedphonetypes[n+2] = (int)value;}
				}

				/// <summary>
				/// Accepts the stored array only when it has exactly six entries and starts with 2
				/// and 0x8080. Otherwise, or when the property is missing or errored, the four
				/// selected types keep their previous values.
				/// </summary>
				internal void FromIMessage(MAPI33.__MAPI33__INTERNALS__.IMessage message)
				{
					Value val = null;
					if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, MAPI33.NamedProps.Outlook.Contact.PhoneTypeSelector, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					{
						// The property must come back as a MapiInt32Array for this cast to
						// succeed.
						int[] tmps = ((MapiInt32Array)val).Value;
						if(tmps != null && tmps.Length == 6 && tmps[0] == 2 && tmps[1] == 0x8080)
						{
							// Only slots 2 to 5 are copied, so the header in the local array is
							// never replaced by what was read from the store.
							selectedphonetypes[2] = tmps[2];
							selectedphonetypes[3] = tmps[3];
							selectedphonetypes[4] = tmps[4];
							selectedphonetypes[5] = tmps[5];
						}
					}
				}
				/// <summary>
				/// Removes the stored selector and, when the array exists, writes all six entries,
				/// header included. The written header therefore comes from this object's own
				/// array.
				/// </summary>
				internal void ToIMessage(MAPI33.__MAPI33__INTERNALS__.IMessage message)
				{
					//we need to delete the exist one if exists
					MAPI33.__MAPI33__INTERNALS__.Property.Delete(message, MAPI33.NamedProps.Outlook.Contact.PhoneTypeSelector);
					if(selectedphonetypes != null)
					{
						try
						{
							MAPI33.__MAPI33__INTERNALS__.Property.Set(message, MAPI33.NamedProps.Outlook.Contact.PhoneTypeSelector, Value.Create(MAPI33.NamedProps.Outlook.Contact.PhoneTypeSelector, selectedphonetypes));
						}
						catch(Exception){}
					}
				}
			}
			public class ContactPhoneNumber : Adjustable
			{
				private string prefix;
				private System.Collections.Hashtable props;
			}
			#endregion // HelperClasses
		}

		public partial class ContactJob : Adjustable
		{
			private string prefix;
			private System.Collections.Hashtable props;

			/// <summary>
			/// Copies ten job-related text properties, each from its standard tag, into the
			/// matching members. A missing or errored property leaves that member as it was.
			/// </summary>
			internal void FromIMessage(MAPI33.__MAPI33__INTERNALS__.IMessage message)
			{
				Value val = null;
				// Each value is turned into text with ToString, and the manager name is read
				// first. The reads are independent, so their order does not affect the result.
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_MANAGER_NAME_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					ManagerName = val.ToString();
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_ASSISTANT_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					AssistantName = val.ToString();
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_DEPARTMENT_NAME_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					Department = val.ToString();
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_OFFICE_LOCATION_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					OfficeLocation = val.ToString();
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_PROFESSION_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					Profession = val.ToString();
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_COMPANY_NAME_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					Company = val.ToString();
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_TITLE_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					JobTitle = val.ToString();
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_REFERRED_BY_NAME_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					ReferredBy = val.ToString();
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_CUSTOMER_ID_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					CustomerId = val.ToString();
				val = null;
				if(MAPI33.__MAPI33__INTERNALS__.Property.Get(message, Tags.PR_ORGANIZATIONAL_ID_NUMBER_A, out val) == 0 && val != null && MAPI33.__MAPI33__INTERNALS__.Property.IfError(val) == 0)
					OrganizationalId = val.ToString();
			}
		}

		public class ContactGeneral : Adjustable
		{
			private string prefix;
			private System.Collections.Hashtable props;
		}
		#endregion // HelperClassesImplementation


	}
}
