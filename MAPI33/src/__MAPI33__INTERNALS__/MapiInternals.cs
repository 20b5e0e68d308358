/*
 * Internal base classes for rule-action and raw-message objects. Each forwards a native pointer to
 * its own base and adds a Finalize that suppresses GC finalization before calling the base
 * cleanup.
 */
namespace __MAPI33__INTERNALS__
{
	using System;
	using System.Security;

	using MAPI33.MapiErrors;
	using MAPI33.MapiAllocators;
	using MAPI33.MapiStreams;
	using MAPI33.MapiProperties;
	using MAPI33.MapiTags;
	using MAPI33.MapiNotifications;
	using MAPI33.MapiTypes;
	using MAPI33.MapiRestrictions;
	using MAPI33.MapiRules;
	using MAPI33.MapiActions;




    public abstract class ExchangeRuleAction : Unknown
    {
        internal unsafe ExchangeRuleAction(void* lpObject) : base(lpObject) { }
        /// <summary>
        /// Declared without new or override, so it hides the base Finalize, and calls made through
        /// a base reference skip it.
        /// </summary>
        public void Finalize()
        {
            // Suppressing first stops the GC from finalizing again an object whose cleanup this
            // call already ran.
            GC.SuppressFinalize(this);
            base.Finalize();
        }
    }

    public abstract class MessageRaw : Message
    {
        /// <summary>
        /// MessageRaw is a Message, so it carries every Message member too.
        /// </summary>
        internal unsafe MessageRaw(void* lpMessage) : base(lpMessage) { }
        public void Finalize()
        {
            GC.SuppressFinalize(this);
            base.Finalize();
        }
    }
}
