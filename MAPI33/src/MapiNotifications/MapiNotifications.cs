/*
 * Turns native MAPI notification records into serializable managed objects. NOTIFICATION keeps
 * only the event type, read from the native struct at construction, so it holds no pointer
 * afterward. The object-event classes each forward the native pointer to the Object base
 * constructor and add no members, so the concrete class alone tells which event it carries.
 */
namespace MAPI33.MapiNotifications
{
	using System;

	using MAPI33.MapiErrors;
	using MAPI33.MapiStructures;
	using MAPI33.MapiAllocators;
    using MAPI33.MapiTypes;
    using MAPI33.MapiTags;
    using MAPI33.MapiRestrictions;

	using _NOTIFICATION = __MAPI33__INTERNALS__._NOTIFICATION;

    [Serializable]
    public class NOTIFICATION
    {
        public IMAPIAdviseSink.EventTypes EventType;

        /// <summary>
        /// The pointer is dereferenced at once, so it must point to a live native record.
        /// </summary>
        internal unsafe NOTIFICATION(_NOTIFICATION* lpNotification)
        {
            // The native code is cast without a check, so an unknown code becomes an unnamed
            // EventTypes value.
            EventType = (IMAPIAdviseSink.EventTypes)((*lpNotification).ulEventType);
        }
    }

    [Serializable]
    public class ObjectCreated : Object
    {
        /// <summary>
        /// The pointer goes to Object unchanged; what gets read from it is decided there.
        /// </summary>
        internal unsafe ObjectCreated(_NOTIFICATION* lpNotification)
            : base(lpNotification) { }
    }

    [Serializable]
    public class ObjectDeleted : Object
    {
        internal unsafe ObjectDeleted(_NOTIFICATION* lpNotification)
            : base(lpNotification) { }
    }

    [Serializable]
    public class ObjectModified : Object
    {
        internal unsafe ObjectModified(_NOTIFICATION* lpNotification)
            : base(lpNotification) { }
    }

    [Serializable]
    public class ObjectMoved : Object
    {
        internal unsafe ObjectMoved(_NOTIFICATION* lpNotification)
            : base(lpNotification) { }
    }

    [Serializable]
    public class ObjectCopied : Object
    {
        internal unsafe ObjectCopied(_NOTIFICATION* lpNotification)
            : base(lpNotification) { }
    }

    [Serializable]
    public class SearchComplete : Object
    {
        internal unsafe SearchComplete(_NOTIFICATION* lpNotification)
            : base(lpNotification) { }
    }
}
