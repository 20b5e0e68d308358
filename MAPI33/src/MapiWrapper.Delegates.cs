namespace MAPI33
{
    using System.Security;

    using MAPI33.MapiErrors;
    using MAPI33.MapiAllocators;
    using MAPI33.MapiStreams;
    using MAPI33.MapiProperties;
    using MAPI33.MapiStructures;
    using MAPI33.MapiObjects;
    using MAPI33.MapiTags;
    using MAPI33.MapiTypes;
    using MAPI33.MapiRestrictions;
    using MAPI33.MapiActions;
    using MAPI33.MapiRules;
    using MAPI33.MapiNotifications;

    using _MAPIVERSIONINFO = MAPI33.MapiObjects._MAPIVERSIONINFO;
    using _ADVISESINK = MAPI33.MapiObjects._ADVISESINK;
    using _MAPISTATUS = MAPI33.MapiObjects._MAPISTATUS;
    using _STREAM = MAPI33.MapiObjects._STREAM;
    using _STREAMTNEF = MAPI33.MapiObjects._STREAMTNEF;
    using _STORAGE = MAPI33.MapiObjects._STORAGE;
    using _MESSAGE = MAPI33.MapiObjects._MESSAGE;
    using _MAPITABLE = MAPI33.MapiObjects._MAPITABLE;
    using _MAPISESSION = MAPI33.MapiObjects._MAPISESSION;
    using _MAPIPROP = MAPI33.MapiObjects._MAPIPROP;
    using _MAPIFOLDER = MAPI33.MapiObjects._MAPIFOLDER;
    using _MAPICONTAINER = MAPI33.MapiObjects._MAPICONTAINER;
    using _DISTLIST = MAPI33.MapiObjects._DISTLIST;
    using _MAILUSER = MAPI33.MapiObjects._MAILUSER;
    using _ATTACHMENT = MAPI33.MapiObjects._ATTACHMENT;
    using _ABCONTAINER = MAPI33.MapiObjects._ABCONTAINER;

    using _MAPIUID = MAPI33.MapiStructures._MAPIUID;
    using _SMAPIUID = MAPI33.MapiStructures._SMAPIUID;

    using __MAPITABLE = MAPI33.MapiTypes.MAPITable;
    using __MAPISESSION = MAPI33.MapiTypes.MAPISession;
    using __MAPIPROP = MAPI33.MapiTypes.MAPIProp;
    using __MAPIFOLDER = MAPI33.MapiTypes.MAPIFolder;
    using __MAPICONTAINER = MAPI33.MapiTypes.MAPIContainer;
    using __DISTLIST = MAPI33.MapiTypes.DistList;
    using __MAILUSER = MAPI33.MapiTypes.MailUser;
    using __ATTACHMENT = MAPI33.MapiTypes.Attachment;
    using __ABCONTAINER = MAPI33.MapiTypes.ABContainer;
    using __ADVISESINK = MAPI33.MapiTypes.AdviseSink;

    using __NOTIFICATION = MAPI33.MapiNotifications.Notification;
}
