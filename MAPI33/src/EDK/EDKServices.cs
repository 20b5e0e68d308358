namespace MAPI33.EDK
{
	using MAPI33.MapiErrors;
	using MAPI33.MapiStructures;
	using MAPI33.MapiObjects;
	using MAPI33.MapiAllocators;
}
