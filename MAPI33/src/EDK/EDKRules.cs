namespace MAPI33.EDK
{
	using MAPI33.MapiErrors;
	using MAPI33.MapiStructures;
	using MAPI33.MapiObjects;
	using MAPI33.MapiAllocators;
	using MAPI33.MapiStreams;
	using MAPI33.MapiProperties;
	using MAPI33.MapiTags;
    using MAPI33.MapiRestrictions;
    using MAPI33.MapiRules;
    using MAPI33.MapiActions;
}
