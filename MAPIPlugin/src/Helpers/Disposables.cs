/*
 * Keeps a registry of MAPI33 interface objects (sessions, stores, folders, tables, messages,
 * attachments, address book items, profile sections and service admins) so they can be counted and
 * disposed together. Each Add overload registers an object once, records its kind, a timestamp and
 * a running ordinal, and raises that kind's counter. Refresh walks the list and probes each
 * object, dropping any that turn out to be disposed; when asked, it also disposes each one itself.
 * Every Count property calls Refresh first, so it reports only live objects, and Clean disposes
 * everything still held. The entry list, the reference set and the counters are always changed
 * together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MAPI33;

namespace MAPIPlugin.Helpers
{
	/// <summary>
	/// Instances start empty, and nothing is disposed until Refresh(true) or Clean is called; the
	/// class has no locking of its own.
	/// </summary>
	internal class Disposables
	{
		#region Disposables.ITEM_TYPE
		/// <summary>
		/// UNKNOWN is only GetType's starting value. AddObject never stores it, because GetType
		/// throws for unsupported runtime types.
		/// </summary>
		private enum ITEM_TYPE
		{
			UNKNOWN,
			SESSION,
			STORE,
			FOLDER,
			TABLE,
			MESSAGE,
			ATTACHMENT,
			ADDRESS_BOOK,
			RECIPIENT,
			ADDRESS_LIST,
			SECTION,
			SERVICE
		};
		#endregion		// enum: ITEM_TYPE


		#region struct ITEM
		/// <summary>
		/// One registry entry, kept boxed in _disposed. Type picks the cast and the counter in
		/// Refresh, and Ordinal is the registration order, starting at 1.
		/// </summary>
		private struct ITEM
		{
			public ITEM_TYPE Type;
			public object Object;
			public string Timestamp;
			public int Ordinal;
		}
		#endregion		// struct ITEM


		// Compares by reference, so the set finds an object exactly as ReferenceEquals would
		private sealed class ReferenceComparer : IEqualityComparer<object>
		{
			bool IEqualityComparer<object>.Equals(object x, object y) { return object.ReferenceEquals(x, y); }
			/// <summary>
			/// RuntimeHelpers.GetHashCode ignores any GetHashCode override, so hashing agrees with
			/// the reference-only Equals above.
			/// </summary>
			int IEqualityComparer<object>.GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
		}


		/// <summary>
		/// Per-kind live counts. Each rises in the matching Add only when AddObject stores the
		/// object, and falls in Refresh when that kind's entry is removed, so each equals the
		/// number of entries of its kind.
		/// </summary>
		private uint				_sessionsCount	= 0;
		private uint				_storesCount	= 0;
		private uint				_foldersCount	= 0;
		private uint				_tablesCount	= 0;
		private uint				_messagesCount	= 0;
		private uint				_attachmentsCount = 0;
		private uint				_addressBooksCount = 0;
		private uint				_recipientsCount = 0;
		private uint				_addressListsCount = 0;
		private uint				_sectionsCount = 0;
		private uint				_servicesCount = 0;

		/// <summary>
		/// Last ordinal handed out. It is never reset, so ordinals keep rising even after entries
		/// are removed.
		/// </summary>
		private int					_ordinalNumber = 0;
		/// <summary>
		/// Registered entries as boxed ITEM values, oldest first; _tracked must hold exactly the
		/// same objects.
		/// </summary>
		private ArrayList			_disposed = new ArrayList();
		private HashSet<object>		_tracked = new HashSet<object>(new ReferenceComparer());	// the objects in _disposed


		public Disposables()
		{
		}


		/// <summary>
		/// Entries left after pruning. For example, if three objects are added and one is disposed
		/// elsewhere, this returns 2.
		/// </summary>
		public uint CountAll
		{
			get
			{
				Refresh();
				return (uint) _disposed.Count;
			}
		}


		/// <summary>
		/// Like every Count property here, this prunes first, so a session disposed elsewhere no
		/// longer counts.
		/// </summary>
		public uint CountSessions
		{
			get
			{
				Refresh();
				return _sessionsCount;
			}
		}


		public uint CountStores
		{
			get 
			{
				Refresh();
				return _storesCount;
			}
		}


		public uint CountFolders
		{
			get 
			{
				Refresh();
				return _foldersCount;
			}
		}


		public uint CountTables
		{
			get 
			{
				Refresh();
				return _tablesCount;
			}
		}


		public uint CountMessages
		{
			get 
			{
				Refresh();
				return _messagesCount;
			}
		}


		public uint CountAttachments
		{
			get 
			{
				Refresh();
				return _attachmentsCount;
			}
		}


		public uint CountAddressBooks
		{
			get 
			{
				Refresh();
				return _addressBooksCount;
			}
		}


		public uint CountRecipients
		{
			get 
			{
				Refresh();
				return _recipientsCount;
			}
		}


		public uint CountAddressLists
		{
			get 
			{
				Refresh();
				return _addressListsCount;
			}
		}


		public uint CountSections
		{
			get 
			{
				Refresh();
				return _sectionsCount;
			}
		}


		public uint CountServices
		{
			get 
			{
				Refresh();
				return _servicesCount;
			}
		}


		/// <summary>
		/// Prunes disposed entries without disposing anything, and returns how many remain.
		/// </summary>
		public int Refresh()
		{
			return Refresh(false);
		}


		/// <summary>
		/// Probes every entry and, with dispose true, also disposes it. Either way, entries found
		/// disposed or disposed here are removed, and the remaining count is returned.
		/// </summary>
		public int Refresh(bool dispose)
		{
			int i;
			ITEM item;
			bool killObject;

			// Walks from the end, so RemoveAt(i) only shifts entries already visited. With three
			// entries, index 2 is removed without moving 0 or 1.
			for (i = _disposed.Count - 1; i >= 0; i--)
			{
				item = (ITEM) _disposed[i];
				killObject = false;
				try
				{
					switch(item.Type)
					{
						case ITEM_TYPE.SESSION:
						{
							IMAPISession session;

							session = (IMAPISession) item.Object;
							// Accessing any property/method forces the universe to check the object is still disposed.
							IntPtr ptr = session.NATIVEOBJECT;
							// Only here does the registry end an object's life; without the flag
							// the probe alone decides whether the entry stays.
							if (dispose) 
							{
								session.Dispose();
								killObject = true;
							}
						}
						break;

						case ITEM_TYPE.STORE:
						{
							IMsgStore store;

							store = (IMsgStore) item.Object;
							// Accessing any property/method forces the universe to check the object is still disposed.
							IntPtr ptr = store.NATIVEOBJECT;
							if (dispose) 
							{
								store.Dispose();
								killObject = true;
							}
						}
						break;

						case ITEM_TYPE.FOLDER:
						{
							IMAPIFolder folder;

							folder = (IMAPIFolder) item.Object;
							// Accessing any property/method forces the universe to check the object is still disposed.
							IntPtr ptr = folder.NATIVEOBJECT;
							if (dispose) 
							{
								folder.Dispose();
								killObject = true;
							}
						}
						break;

						case ITEM_TYPE.TABLE:
						{
							IMAPITable table;

							table = (IMAPITable) item.Object;
							// Accessing any property/method forces the universe to check the object is still disposed.
							IntPtr ptr = table.NATIVEOBJECT;
							if (dispose) 
							{
								table.Dispose();
								killObject = true;
							}
						}
						break;

						case ITEM_TYPE.MESSAGE:
						{
							IMessage msg;

							msg = (IMessage) item.Object;
							// Accessing any property/method forces the universe to check the object is still disposed.
							IntPtr ptr = msg.NATIVEOBJECT;
							if (dispose) 
							{
								msg.Dispose();
								killObject = true;
							}
						}
						break;

						case ITEM_TYPE.ATTACHMENT:
						{
							IAttachment attachment;

							attachment = (IAttachment) item.Object;
							// Accessing any property/method forces the universe to check the object is still disposed.
							IntPtr ptr = attachment.NATIVEOBJECT;
							if (dispose) 
							{
								attachment.Dispose();
								killObject = true;
							}
						}
						break;

						case ITEM_TYPE.ADDRESS_BOOK:
						{
							IAddrBook addressBook;

							addressBook = (IAddrBook) item.Object;
							// Accessing any property/method forces the universe to check the object is still disposed.
							IntPtr ptr = addressBook.NATIVEOBJECT;
							if (dispose) 
							{
								addressBook.Dispose();
								killObject = true;
							}
						}
						break;

						case ITEM_TYPE.RECIPIENT:
						{
							IMailUser recipient;

							recipient = (IMailUser) item.Object;
							// Accessing any property/method forces the universe to check the object is still disposed.
							IntPtr ptr = recipient.NATIVEOBJECT;
							if (dispose) 
							{
								recipient.Dispose();
								killObject = true;
							}
						}
						break;

						case ITEM_TYPE.ADDRESS_LIST:
						{
							IABContainer addressList;

							addressList = (IABContainer) item.Object;
							// Accessing any property/method forces the universe to check the object is still disposed.
							IntPtr ptr = addressList.NATIVEOBJECT;
							if (dispose) 
							{
								addressList.Dispose();
								killObject = true;
							}
						}
						break;

						case ITEM_TYPE.SECTION:
						{
							IProfSect section;

							section = (IProfSect) item.Object;
							// Accessing any property/method forces the universe to check the object is still disposed.
							IntPtr ptr = section.NATIVEOBJECT;
							if (dispose) 
							{
								section.Dispose();
								killObject = true;
							}
						}
						break;

						case ITEM_TYPE.SERVICE:
						{
							IMsgServiceAdmin service;

							service = (IMsgServiceAdmin) item.Object;
							// Accessing any property/method forces the universe to check the object is still disposed.
							IntPtr ptr = service.NATIVEOBJECT;
							if (dispose) 
							{
								service.Dispose();
								killObject = true;
							}
						}
						break;

						// Not reached for entries made by AddObject, since GetType rejects
						// unsupported types. If it is reached, the exception leaves this entry and
						// skips all lower indices.
						default:
						{
							throw new MapiException(MapiErrorCodes.UNKNOWERROR, string.Format("Unhandled type: {0}", item.Type.ToString()));
						}
					} // switch
				}
				catch(ObjectDisposedException)
				{
					// The object was disposed outside the registry, or Dispose reported it already
					// disposed, so the entry is dropped like a disposed one.
					killObject = true;
				}
				finally
				{
					// Removes the entry from the list and the set, and lowers its counter, in one
					// place, so the three stay consistent. Exceptions other than
					// ObjectDisposedException still propagate, leaving the entry in place.
					if (killObject)
					{
						_disposed.RemoveAt(i);
						_tracked.Remove(item.Object);
						switch(item.Type)
						{
							case ITEM_TYPE.SESSION:			_sessionsCount--;				break;
							case ITEM_TYPE.STORE:			_storesCount--;					break;
							case ITEM_TYPE.FOLDER:			_foldersCount--;				break;
							case ITEM_TYPE.TABLE:			_tablesCount--;					break;
							case ITEM_TYPE.MESSAGE:			_messagesCount--;				break;
							case ITEM_TYPE.ATTACHMENT:		_attachmentsCount--;			break;
							case ITEM_TYPE.ADDRESS_BOOK:	_addressBooksCount--;			break;
							case ITEM_TYPE.RECIPIENT:		_recipientsCount--;				break;
							case ITEM_TYPE.ADDRESS_LIST:	_addressListsCount--;			break;
							case ITEM_TYPE.SECTION:			_sectionsCount--;				break;
							case ITEM_TYPE.SERVICE:			_servicesCount--;				break;
						} // switch
					}
				} // finally
			} // for

			return _disposed.Count;
		}


		/// <summary>
		/// Maps an object's exact runtime type to ITEM_TYPE, and throws INVALIDARGUMENT for any
		/// other type.
		/// </summary>
		private ITEM_TYPE GetType(object obj)
		{
			ITEM_TYPE type = ITEM_TYPE.UNKNOWN;

			// Compares exact types with ==, so a derived type does not match any of these branches
			// and ends in the throw.
			if (obj.GetType() == typeof(IMAPISession))
				type = ITEM_TYPE.SESSION;
			else if (obj.GetType() == typeof(IMsgStore))
				type = ITEM_TYPE.STORE;
			else if (obj.GetType() == typeof(IMAPIFolder))
				type = ITEM_TYPE.FOLDER;
			else if (obj.GetType() == typeof(IMAPITable))
				type = ITEM_TYPE.TABLE;
			else if (obj.GetType() == typeof(IMessage))
				type = ITEM_TYPE.MESSAGE;
			else if (obj.GetType() == typeof(IAttachment))
				type = ITEM_TYPE.ATTACHMENT;
			else if (obj.GetType() == typeof(IAddrBook))
				type = ITEM_TYPE.ADDRESS_BOOK;
			else if (obj.GetType() == typeof(IMailUser))
				type = ITEM_TYPE.RECIPIENT;
			else if (obj.GetType() == typeof(IABContainer))
				type = ITEM_TYPE.ADDRESS_LIST;
			else if (obj.GetType() == typeof(IProfSect))
				type = ITEM_TYPE.SECTION;
			else if (obj.GetType() == typeof(IMsgServiceAdmin))
				type = ITEM_TYPE.SERVICE;
			else
				throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, string.Format("Argument 'obj' is of an unhandled type: {0}", obj.GetType().Name));

			return type;
		}


		/// <summary>
		/// Pre-increments, so the first entry gets 1, the next 2, and so on.
		/// </summary>
		private int GetNextOrdinal()
		{
			_ordinalNumber ++;
			return _ordinalNumber;
		}


		private bool IsNullOrTracked(object obj)
		{
			// The Session object may return null after commiting the session changes automatically
			return obj == null || _tracked.Contains(obj);
		}


		/// <summary>
		/// Returns false for null or an object already registered, so the callers' counters are
		/// never raised twice for the same reference.
		/// </summary>
		private bool AddObject(object obj)
		{
			ITEM item;

			if (IsNullOrTracked(obj))
				return false;

			item = new ITEM();
			// The type is resolved before anything is stored, so an unsupported object throws and
			// leaves the list, the set and the counters untouched.
			item.Type = GetType(obj);
			item.Object = obj;
			item.Timestamp = Global.GetFormattedDateTime();
			item.Ordinal = GetNextOrdinal();

			_disposed.Add(item);
			_tracked.Add(obj);
			return true;
		}


		/// <summary>
		/// Every Add overload follows this pattern: the counter moves only when AddObject actually
		/// stored the object.
		/// </summary>
		public void Add(IMAPISession session)
		{
			if (AddObject(session))
				_sessionsCount ++;
		}


		public void Add(IMsgStore store)
		{
			if (AddObject(store))
				_storesCount++;
		}


		public void Add(IMAPIFolder folder)
		{
			if (AddObject(folder))
				_foldersCount++;
		}


		public void Add(IMAPITable table)
		{
			if (AddObject(table))
				_tablesCount++;
		}


		public void Add(IMessage message)
		{
			if (AddObject(message))
				_messagesCount++;
		}


		public void Add(IAttachment attachment)
		{
			if (AddObject(attachment))
				_attachmentsCount ++;
		}


		public void Add(IAddrBook addressBook)
		{
			if (AddObject(addressBook))
				_addressBooksCount ++;
		}


		public void Add(IMailUser recipient)
		{
			if (AddObject(recipient))
				_recipientsCount ++;
		}


		public void Add(IABContainer addressList)
		{
			if (AddObject(addressList))
				_addressListsCount ++;
		}


		public void Add(IProfSect section)
		{
			if (AddObject(section))
				_sectionsCount ++;
		}


		public void Add(IMsgServiceAdmin service)
		{
			if (AddObject(service))
				_servicesCount ++;
		}


		/// <summary>
		/// Disposes and removes every entry still held. It stops early only if a Dispose throws
		/// something other than ObjectDisposedException.
		/// </summary>
		public void Clean()
		{
			Refresh(true);
		}
	} // class: Disposables
} // namespace
