/*
 * Moves MAPI messages and attachments between a message store and files on disk. A message is
 * written as a compound storage file through an IMessage opened on that storage, stamped with
 * CLSID_MailMessage, and loading refuses any file whose class id differs. By-value attachments are
 * copied as raw byte streams, while embedded-message attachments reuse the same storage-file
 * format as whole messages. File names are either zero-padded ordinals such as 000-000-007.msg or
 * the attachment's own long file name, always relative to the current directory. AttachmentRestore
 * drives the reverse path: it recreates an attachment from an XML description, fills it from its
 * file, and saves inner objects before outer ones. Failed calls, apart from closing the IMsg
 * session, throw MapiException carrying the returned hr.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using System.Windows.Forms;
using Microsoft.Win32;
using GarneVio.Diagnostics.Interfaces;

using MAPI33;
using MAPIPlugin.Helpers;
using MAPIPlugin.Wrapper;

namespace MAPIPlugin.Wrapper
{   
    ///////////////////   
    // ========================>>> Mapi33Wrapper <<<======================== //
    ///////////////////
    public sealed partial class Mapi33Wrapper : IMapi
    {
        #region private string PropertyGetName(PROPERTY_TYPE type)
        /// <summary>
        /// Maps a property type to its name string, which is just the enum member name, so
        /// PROPERTY_TYPE.COMPANY yields "COMPANY"; only TIMESTAMP, COMPANY and OLD_ENTRYID are
        /// accepted and any other value throws INVALIDARGUMENT.
        /// </summary>
        private string PropertyGetName(PROPERTY_TYPE type)
        {
            // Logs the arguments at Intensive level together with the current thread's name; the
            // overloads that do real work begin the same way, while the thin forwarding overloads
            // skip it.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Intensive, new object[] { type }, Thread.CurrentThread.Name);
            switch (type)
            {
                case PROPERTY_TYPE.TIMESTAMP: return type.ToString();
                case PROPERTY_TYPE.COMPANY: return type.ToString();
                case PROPERTY_TYPE.OLD_ENTRYID: return type.ToString();
                default: throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, String.Format("Value of argument 'type' is unhandled: {0}", type.ToString()));
            }
        }
        #endregion

        #region private string MessageSaveToFile(ENTRYID entryID)
        /// <summary>
        /// Saves the message under a freshly numbered name and returns that name so the caller can
        /// record where the file went; attachments are excluded unless the editor-format check
        /// further down overrides that.
        /// </summary>
        private string MessageSaveToFile(ENTRYID entryID)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Intensive, new object[] { entryID }, Thread.CurrentThread.Name);

            // The ordinal is bumped before formatting, so each call produces a new name and the
            // counter's current value is never reused.
            _g.MessageOrdinal++;
            // The custom format pads to nine digits in groups of three, so ordinal 42 gives
            // "000-000-042.msg" and 1234567 gives "001-234-567.msg"; the name has no directory and
            // resolves against the current working directory.
            String ret = String.Format("{0:000-000-000}.msg", _g.MessageOrdinal);
            MessageSaveToFile(entryID, true, ret);
            return ret;
        }
        #endregion

        #region private void MessageSaveToFile(IMessage message, string filePath)
        /// <summary>
        /// Forwards an already opened message with excludeAttachments set to true; embedded
        /// attachments are saved through this path.
        /// </summary>
        private void MessageSaveToFile(IMessage message, string filePath)
        {
            MessageSaveToFile(message, true, filePath);
        }
        #endregion

        #region private void MessageSaveToFile(ENTRYID entryID, bool excludeAttachments, string filePath)
        /// <summary>
        /// Opens the message by entry id and disposes it once the file has been written, so the
        /// caller never holds the IMessage.
        /// </summary>
        private void MessageSaveToFile(ENTRYID entryID, bool excludeAttachments, string filePath)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Intensive, new object[] { entryID, excludeAttachments, filePath }, Thread.CurrentThread.Name);

            IMessage message = MessageGet(entryID);
            using (message)
            {
                MessageSaveToFile(message, excludeAttachments, filePath);
            }
        }
        #endregion

        #region private void MessageSaveToFile(IMessage message, bool excludeAttachments, string filePath)
        /// <summary>
        /// Creates a new storage file, opens an IMessage on it, and copies the source message's
        /// properties into it; the order is create storage, open session, wrap storage as a
        /// message, stamp class id, copy, save the message, commit the storage, close the session.
        /// </summary>
        private void MessageSaveToFile(IMessage message, bool excludeAttachments, string filePath)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Intensive, new object[] { message, excludeAttachments, filePath }, Thread.CurrentThread.Name);

            // An unset path is rejected before any storage call, so nothing is created on disk for
            // bad input.
            if (!Global.IsFilled(filePath))
                throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Argument 'filePath' not specified");
            // Existing files are never overwritten; a name collision throws instead, and with
            // ordinal names this happens only when a file from an earlier run is still in the
            // current directory.
            if (File.Exists(filePath))
                throw new MapiException(MapiErrorCodes.MESSAGEERROR, String.Format("File '{0}' already exists", filePath));

            IStorage fileObject;
            Error hr;
            // Creates the compound document file that will hold the message; failure here leaves
            // nothing else open because the session is opened only afterwards.
            hr = EDK.STORAGE.StgCreateDocfile(filePath, STGM.ReadWrite | STGM.Create | STGM.Transacted | STGM.Direct, out fileObject);
            if (hr != Error.Success)
                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("StgCreateDocfile on MAPI33.EDK.STORAGE failed with hr={0}", hr));
            using (fileObject)
            {
                IntPtr session;
                // The IMsg session owns the message objects opened on storage and must stay open
                // until the storage is committed.
                hr = EDK.STORAGE.OpenIMsgSession(out session);
                if (hr != Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenIMsgSession on MAPI33.EDK.STORAGE failed with hr={0}", hr));
                IMessage msg;
                // Gives an IMessage view over the empty storage, so standard MAPI property copying
                // can fill the file.
                hr = EDK.STORAGE.OpenIMsgOnIStg(session, fileObject, EDK.STORAGE.FLAGS.Default, out msg);
                if (hr != Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenIMsgOnIStg on MAPI33.EDK.STORAGE failed with hr={0}", hr));
                using (msg)
                {
                    // Stamps the storage with CLSID_MailMessage; both load paths compare against
                    // this same value and reject a file whose class id differs.
                    hr = EDK.STORAGE.WriteClassStg(fileObject, this.CLSID_MailMessage);
                    if (hr != Error.Success)
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("WriteClassStg on MAPI33.EDK.STORAGE failed with hr={0}", hr));
                    using (IUnknown MAPIProgress1 = msg)
                    {
                        Object getValue;
                        // Reads PR_MSG_EDITOR_FORMAT from the source; when present it decides
                        // attachment handling and replaces whatever the caller passed in.
                        getValue = MessagePropertyGet(message, Tags.PR_MSG_EDITOR_FORMAT, false);
                        // With the property present, a value of 3 includes attachments and any
                        // other value excludes them; with the property absent the caller's
                        // excludeAttachments flag stands.
                        if (getValue != null)
                            excludeAttachments = !(Convert.ToUInt64(getValue) == 3); //saving CDO messages -> must save attachments too
                        // A null exclusion list copies every property, while a one-element list
                        // holding PR_MESSAGE_ATTACHMENTS leaves the attachment table out of the
                        // file.
                        Tags[] excludedInterfaces = null;
                        if (excludeAttachments)
                        {
                            excludedInterfaces = new Tags[1];
                            excludedInterfaces[0] = Tags.PR_MESSAGE_ATTACHMENTS;
                        }

                        SPropProblem[] msgProblems;
                        // Copies all properties from the source into the file-backed message; the
                        // empty interface array excludes no interfaces, and the destination passed
                        // is the file message msg.
                        hr = message.CopyTo(new Guid[] { }, excludedInterfaces, IntPtr.Zero, null, IMessage.IID, MAPIProgress1, 0, out msgProblems);
                        if (hr != Error.Success)
                            throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("CopyTo on object IMessage failed with hr={0}", hr));
                    }

                    // ForceSave writes the copied properties into the storage; this must happen
                    // before the storage commit, or the file would be committed without them.
                    hr = msg.SaveChanges(IMAPIProp.FLAGS.ForceSave);
                    if (hr != Error.Success)
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("SaveChanges on object IMessage failed with hr={0}", hr));
                }

                // The commit flushes the storage to disk; after this the file is complete.
                hr = fileObject.Commit(STGC.Default);
                if (hr != Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("Commit on object IStorage failed with hr={0}", hr));
                // The session is closed only after the commit, and the local is cleared so it is
                // not reused.
                EDK.STORAGE.CloseIMsgSession(session);
                session = IntPtr.Zero;
            }
        }
        #endregion

        #region private void MessageLoadFromFile(IMessage message, string filePath)
        /// <summary>
        /// Loads a message from a file and saves it into the store straight away.
        /// </summary>
        private void MessageLoadFromFile(IMessage message, string filePath)
        {
            MessageLoadFromFile(message, filePath, true);
        }
        #endregion

        #region private void MessageLoadFromFile(IMessage message, string filePath, bool commitChanges)
        /// <summary>
        /// Fills an existing message from a storage file written by MessageSaveToFile; attachments
        /// are copied as well because nothing is excluded, and commitChanges false leaves the save
        /// to the caller so several changes can be saved together.
        /// </summary>
        private void MessageLoadFromFile(IMessage message, string filePath, bool commitChanges)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Intensive, new object[] { message, filePath, commitChanges }, Thread.CurrentThread.Name);

            // A missing file throws MESSAGEERROR before any storage is opened.
            if (!File.Exists(filePath))
                throw new MapiException(MapiErrorCodes.MESSAGEERROR, String.Format("The required file '{0}' can not be found.", filePath));

            IStorage fileObject;
            Error hr;
            // Opens the file read-only and denies other writers while its contents are copied.
            hr = EDK.STORAGE.StgOpenStorage(filePath, STGM.Read | STGM.ShareDenyWrite | STGM.Direct, out fileObject);
            if (hr != Error.Success)
                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("StgOpenStorage on MAPI33.EDK.STORAGE failed with hr={0}", hr));
            IntPtr session;
            using (fileObject)
            {
                Guid clsid = new Guid();
                // Reads the class id that the save path stamped; the check below rejects any
                // compound file that is not a mail message.
                hr = EDK.STORAGE.ReadClassStg(fileObject, ref clsid);
                if (hr != Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("ReadClassStg on MAPI33.EDK.STORAGE failed with hr={0}", hr));
                if (clsid.CompareTo(CLSID_MailMessage) != 0)
                    throw new MapiException(MapiErrorCodes.MESSAGEERROR, "Expected (MailMessage)CLSID not present");

                hr = EDK.STORAGE.OpenIMsgSession(out session);
                if (hr != Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenIMsgSession on MAPI33.EDK.STORAGE failed with hr={0}", hr));
                IMessage src;
                hr = EDK.STORAGE.OpenIMsgOnIStg(session, fileObject, EDK.STORAGE.FLAGS.Default, out src);
                if (hr != Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenIMsgOnIStg on MAPI33.EDK.STORAGE failed with hr={0}", hr));
                using (src)
                {
                    using (IUnknown MAPIProgress2 = message)
                    {
                        Tags[] excludedInterfaces = null; //EmailObject.Msg saves attachments too
                        SPropProblem[] msgProblems;
                        // Copies every property, including the attachment table, from the file
                        // message into the target message.
                        hr = src.CopyTo(new Guid[] { }, excludedInterfaces, IntPtr.Zero, null, IMessage.IID, MAPIProgress2, 0, out msgProblems);
                        if (hr != Error.Success)
                            throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("CopyTo on object IMessage failed with hr={0}", hr));
                    }
                }

                // Without this save the copied properties stay pending on the target message.
                if (commitChanges)
                {
                    hr = message.SaveChanges(IMAPIProp.FLAGS.ForceSave);
                    if (hr != Error.Success)
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("SaveChanges on object IMessage failed with hr={0}", hr));
                }
            }
            // The session is closed after the storage has been released by its using block.
            EDK.STORAGE.CloseIMsgSession(session);
            session = IntPtr.Zero;
        }
        #endregion

        #region private string AttachmentSaveToFile(ENTRYID messageEntryID, uint number)
        /// <summary>
        /// Saves an attachment under an ordinal .att name instead of its own file name.
        /// </summary>
        private string AttachmentSaveToFile(ENTRYID messageEntryID, uint number)
        {
            return AttachmentSaveToFile(messageEntryID, number, false);
        }
        #endregion

        #region private string AttachmentSaveToFile(ENTRYID messageEntryID, uint number, bool useOriginalFileName)
        /// <summary>
        /// Opens the message, reads the chosen attachment's properties, picks a file name, then
        /// writes the content according to PR_ATTACH_METHOD; only by-value data and embedded
        /// messages can be saved, and the relative file name is returned.
        /// </summary>
        private string AttachmentSaveToFile(ENTRYID messageEntryID, uint number, bool useOriginalFileName)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Intensive, new object[] { messageEntryID, number, useOriginalFileName }, Thread.CurrentThread.Name);

            String filePath = null;

            using (IMessage message = this.MessageGet(messageEntryID))
            {
                // Messages without attachments are rejected up front, so OpenAttach is reached
                // only when PR_HASATTACH is set.
                Object getValue = MessagePropertyGet(message, Tags.PR_HASATTACH);
                if (!(bool)getValue)
                    throw new MapiException(MapiErrorCodes.MESSAGEERROR, String.Format("Message with ID {0} has no attachments", messageEntryID));

                IAttachment attach;
                Error hr;
                // The number is the attachment number passed to OpenAttach; an unknown number
                // surfaces as a failed hr here.
                hr = message.OpenAttach(number, IAttachment.IID, IMessage.FLAGS.BestAccess, out attach);
                if (hr != Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenAttach on object IMessage failed with hr={0}", hr));
                using (attach)
                {
                    Tags[] attachTags = new Tags[]
					{
						Tags.PR_ATTACH_EXTENSION,
						Tags.PR_ATTACH_FILENAME,
						Tags.PR_ATTACH_LONG_FILENAME,
						Tags.PR_ATTACH_METHOD,
						Tags.PR_ATTACH_NUM,
						Tags.PR_ATTACH_PATHNAME,
						Tags.PR_ATTACH_LONG_PATHNAME,
						Tags.PR_ATTACH_RENDERING,
						Tags.PR_ATTACH_SIZE,
						Tags.PR_ATTACH_TAG,
						Tags.PR_DISPLAY_NAME
					};
                    MAPI33.MapiTypes.Value[] values;
                    // Reads all listed attachment properties at once; only PR_ATTACH_METHOD and
                    // PR_ATTACH_LONG_FILENAME are looked up afterwards.
                    hr = attach.GetProps(attachTags, 0, out values);
                    if (hr != Error.Success)
                    {
                        // ErrorsReturned means some properties could not be read; it is logged and
                        // the method goes on, so a missing method or file name is detected only
                        // later.
                        if (hr == Error.ErrorsReturned)
                            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Intensive, new object[] { }, "Errors returned when loading attachment's properties, not all properties accessible - Thread name: " + Thread.CurrentThread.Name);
                        else
                            throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("GetProps on object IAttachment failed with hr={0}", hr));
                    }

                    // The attach method selects the branch below, turning the returned value into
                    // an unsigned number for the switch.
                    getValue = GetValueByTag(Tags.PR_ATTACH_METHOD, values);
                    uint attachmentType = Convert.ToUInt32(getValue);

                    // With the original name, the long file name is reduced to a bare file name,
                    // so a value like "docs\report.pdf" is saved as "report.pdf" in the current
                    // directory.
                    if (useOriginalFileName)
                    {
                        getValue = GetValueByTag(Tags.PR_ATTACH_LONG_FILENAME, values);
                        filePath = AttachmentFileNameOnly(String.Format("{0}", getValue));
                    }
                    else
                    {
                        // The ordinal is bumped first, so the first attachment after a counter
                        // value of 6 becomes "000-000-007.att".
                        _g.AttachmentOrdinal++;
                        filePath = String.Format("{0:000-000-000}.att", _g.AttachmentOrdinal);
                    }
                    // Refusing existing files also means two attachments with the same long file
                    // name cannot both be saved with useOriginalFileName in one directory.
                    if (File.Exists(filePath))
                        throw new MapiException(MapiErrorCodes.MESSAGEERROR, String.Format("File '{0}' already exists", filePath));

                    IUnknown wrappedObject;
                    switch (attachmentType)
                    {
                        // By-value attachments keep their bytes in PR_ATTACH_DATA_BIN, which is
                        // streamed straight into the file.
                        case MAPI.IMAPI_ATTACH_BY_VALUE:
                            hr = attach.OpenProperty(Tags.PR_ATTACH_DATA_BIN, IStream.IID, 0, IMAPIProp.FLAGS.Modify, out wrappedObject);
                            if (hr != Error.Success)
                                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenProperty on object IAttachment failed with hr={0}", hr));
                            IStream embeddedObject = (IStream)wrappedObject;
                            using (embeddedObject)
                            {
                                IStream currentObject;
                                // Create together with ReadWrite makes a new file stream for
                                // writing the attachment bytes.
                                hr = EDK.STORAGE.OpenStreamOnFile(STGM.Create | STGM.ReadWrite, filePath, null, out currentObject);
                                if (hr != Error.Success)
                                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenStreamOnFile on MAPI33.EDK.STORAGE failed with hr={0}", hr));
                                using (currentObject)
                                {
                                    MAPI33.STATSTG statStg;
                                    ulong read, written;

                                    // The attachment stream's size sets how many bytes are copied
                                    // and is used to check the copy; NoOpen skips the name in the
                                    // stat data.
                                    hr = embeddedObject.Stat(out statStg, STATFLAG.NoOpen);
                                    if (hr != Error.Success)
                                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("Stat on object IStream failed with hr={0}", hr));
                                    // Copies exactly the stream size; for a 2048-byte attachment
                                    // read and written should both come back as 2048.
                                    hr = embeddedObject.CopyTo(currentObject, statStg.Size, out read, out written);
                                    if (hr != Error.Success)
                                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("CopyTo on object IStream failed with hr={0}", hr));
                                    // A short write throws rather than leaving a truncated file
                                    // unreported, though the partial file stays on disk.
                                    if (written != statStg.Size)
                                        throw new MapiException(MapiErrorCodes.MESSAGEERROR, String.Format("When saving attachment {0} bytes have been written but {1} were expected.", written, statStg.Size));
                                    // Commits the file stream so the copied bytes are flushed
                                    // before the stream is released.
                                    hr = currentObject.Commit(STGC.Default);
                                    if (hr != Error.Success)
                                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("Commit on IStream failed with hr={0}", hr));
                                }
                                wrappedObject.Dispose();
                            }
                            break;
                        // Embedded messages live in PR_ATTACH_DATA_OBJ and are opened as an
                        // IMessage.
                        case MAPI.IMAPI_ATTACH_EMBEDDED_MSG:
                            hr = attach.OpenProperty(Tags.PR_ATTACH_DATA_OBJ, IMessage.IID, 0, IMAPIProp.FLAGS.Modify, out wrappedObject);
                            if (hr != Error.Success)
                                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenProperty on object IAttachment failed with hr={0}", hr));
                            IMessage nestedMessage = (IMessage)wrappedObject;
                            using (nestedMessage)
                            {
                                // The nested message is written with the same storage-file format
                                // as a top-level message, so the .att file can later be loaded by
                                // the embedded-message branch of AttachmentLoadFromFile.
                                this.MessageSaveToFile(nestedMessage, filePath);
                                wrappedObject.Dispose();
                            }
                            break;
                        // OLE attachments are not saved; this branch and the default both throw,
                        // distinguished only by their message text.
                        case MAPI.IMAPI_ATTACH_OLE:
                            throw new MapiException(MapiErrorCodes.MESSAGEERROR, String.Format("Unexpected attachment type: {0}", attachmentType));
                        default:
                            throw new MapiException(MapiErrorCodes.MESSAGEERROR, String.Format("Unhandled attachment type: {0}", attachmentType));
                    }
                }
            }
            // The returned name is relative, matching the one checked and written above.
            return filePath;
        }
        #endregion

        #region private static string AttachmentFileNameOnly(string name)
        /// <summary>
        /// Turns a stored file name into a bare name by replacing each invalid path character with
        /// an underscore and then keeping only the last path part, so "a|b.txt" becomes "a_b.txt"
        /// and "..\x.doc" becomes "x.doc".
        /// </summary>
        private static string AttachmentFileNameOnly(string name)
        {
            // The replacement runs before GetFileName so the path parsing does not meet characters
            // it cannot handle.
            foreach (char c in Path.GetInvalidPathChars())
                name = name.Replace(c, '_');
            return Path.GetFileName(name);
        }
        #endregion

        #region private void AttachmentLoadFromFile(IAttachment attachment, string filePath, uint attachmentType)
        /// <summary>
        /// Loads attachment content from a file and saves the attachment straight away.
        /// </summary>
        private void AttachmentLoadFromFile(IAttachment attachment, string filePath, uint attachmentType)
        {
            AttachmentLoadFromFile(attachment, filePath, attachmentType, true);
        }
        #endregion

        #region private void AttachmentLoadFromFile(IAttachment attachment, string filePath, uint attachmentType, bool commitChanges)
        /// <summary>
        /// Fills an already created attachment with content from a file, chosen by attachmentType:
        /// by-value bytes are streamed into PR_ATTACH_DATA_BIN, and an embedded message is copied
        /// from a storage file into PR_ATTACH_DATA_OBJ; other types, OLE included, throw. With
        /// commitChanges the attachment itself is saved, but the parent message still needs its own
        /// save.
        /// </summary>
        private void AttachmentLoadFromFile(IAttachment attachment, string filePath, uint attachmentType, bool commitChanges)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Intensive, new object[] { attachment, filePath, attachmentType, commitChanges }, Thread.CurrentThread.Name);

            //Similarly as with MessageLoadFromFile(), the passed attachment already exists, we're only to fill it with data
            //Note that MAPI will open existing attachment object in via OpenAttach() each time there's request to do so,
            //so our object nor any other objects holding references to it (if found) need to be updated, it will suffice to save them
            if (!File.Exists(filePath))
                throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, String.Format("When loading an attachment, the required file can not be found: '{0}'", filePath));

            Error hr;
            IUnknown wrappedObject;
            IntPtr session;
            switch (attachmentType)
            {
                case MAPI.IMAPI_ATTACH_BY_VALUE:
                    // Modify together with CREATE opens the data stream for writing and creates it
                    // on an attachment that has none yet.
                    hr = attachment.OpenProperty(Tags.PR_ATTACH_DATA_BIN, IStream.IID, 1, IMAPIProp.FLAGS.Modify | IMAPIProp.FLAGS.CREATE, out wrappedObject);
                    if (hr != Error.Success)
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenProperty on object IAttachment failed with hr={0}", hr));
                    IStream embeddedObject = (IStream)wrappedObject;
                    using (embeddedObject)
                    {
                        IStream currentObject;
                        // Flags of zero open the file stream for reading only.
                        hr = EDK.STORAGE.OpenStreamOnFile(0, filePath, null, out currentObject);
                        if (hr != Error.Success)
                            throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenStreamOnFile on MAPI33.EDK.STORAGE failed with hr={0}", hr));
                        using (currentObject)
                        {
                            MAPI33.STATSTG statStg;
                            ulong read, written;
                            // The file stream's size is the byte count to copy and to check, the
                            // reverse of the save path where the attachment stream is measured.
                            hr = currentObject.Stat(out statStg, STATFLAG.NoOpen);
                            if (hr != Error.Success)
                                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("Stat on object IStream failed with hr={0}", hr));
                            hr = currentObject.CopyTo(embeddedObject, statStg.Size, out read, out written);
                            if (hr != Error.Success)
                                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("CopyTo on object IStream failed with hr={0}", hr));
                            // Written must equal the file size, so a 2048-byte file must report
                            // 2048 bytes written into the attachment.
                            if (written != statStg.Size)
                                throw new MapiException(MapiErrorCodes.MESSAGEERROR, String.Format("When loading attachment {0} bytes have been written but {1} were expected.", written, statStg.Size));
                            // Committing the attachment stream makes the bytes part of the
                            // attachment before the attachment is saved below.
                            hr = embeddedObject.Commit(STGC.Default);
                            if (hr != Error.Success)
                                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("Commit on object IStream failed with hr={0}", hr));
                        }
                        wrappedObject.Dispose();
                    }
                    break;
                // Opens or creates the embedded message object so the file's message can be copied
                // into it.
                case MAPI.IMAPI_ATTACH_EMBEDDED_MSG:
                    hr = attachment.OpenProperty(Tags.PR_ATTACH_DATA_OBJ, IMessage.IID, 0, IMAPIProp.FLAGS.Modify | IMAPIProp.FLAGS.CREATE, out wrappedObject);
                    if (hr != Error.Success)
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenProperty on object IAttachment failed with hr={0}", hr));
                    IMessage nested = (IMessage)wrappedObject;
                    using (nested)
                    {
                        IStorage fileObject;
                        // Opens the storage file read-only and denies other writers, as the
                        // message load path does.
                        hr = EDK.STORAGE.StgOpenStorage(filePath, (STGM.Read | STGM.ShareDenyWrite | STGM.Direct), out fileObject);
                        if (hr != Error.Success)
                            throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("StgOpenStorage on MAPI33.EDK.STORAGE failed with hr={0}", hr));
                        using (fileObject)
                        {
                            Guid clsid = new Guid();
                            hr = EDK.STORAGE.ReadClassStg(fileObject, ref clsid);
                            if (hr != Error.Success)
                                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("ReadClassStg on MAPI33.EDK.STORAGE failed with hr={0}", hr));
                            // Only files stamped with CLSID_MailMessage are accepted, which
                            // matches what the embedded-message branch of AttachmentSaveToFile
                            // writes.
                            if (clsid.CompareTo(CLSID_MailMessage) != 0)
                                throw new MapiException(MapiErrorCodes.MESSAGEERROR, "Expected (MailMessage)CLSID not present");

                            hr = EDK.STORAGE.OpenIMsgSession(out session);
                            if (hr != Error.Success)
                                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenIMsgSession on MAPI33.EDK.STORAGE failed with hr={0}", hr));
                            IMessage src;
                            hr = EDK.STORAGE.OpenIMsgOnIStg(session, fileObject, EDK.STORAGE.FLAGS.Default, out src);
                            if (hr != Error.Success)
                                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenIMsgOnIStg on MAPI33.EDK.STORAGE failed with hr={0}", hr));
                            using (src)
                            {
                                using (IUnknown FOO4 = wrappedObject)
                                {
                                    Tags[] excludedInterfaces = null; //EmailObject.Msg saves attachments too
                                    SPropProblem[] msgProblems;
                                    // Copies every property, attachments included, from the file
                                    // message into the embedded message; FOO4 is the embedded
                                    // message object passed as the copy destination.
                                    hr = src.CopyTo(new Guid[] { }, excludedInterfaces, IntPtr.Zero, null, IMessage.IID, FOO4, 0, out msgProblems);
                                    if (hr != Error.Success)
                                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("CopyTo on object IMessagefailed with hr={0}", hr));
                                }
                            }
                        }

                        // The embedded message must be saved before the attachment, because
                        // changes to a nested message persist only when each enclosing object is
                        // saved in turn.
                        hr = nested.SaveChanges(IMAPIProp.FLAGS.ForceSave);
                        if (hr != Error.Success)
                            throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("SaveChanges on object IMessage failed with hr={0}", hr));
                        wrappedObject.Dispose();
                    }
                    // The session is closed after the storage using block has ended.
                    EDK.STORAGE.CloseIMsgSession(session);
                    session = IntPtr.Zero;
                    break;
                default:
                    throw new MapiException(MapiErrorCodes.MESSAGEERROR, String.Format("Unhandled attachment type to load: {0}", attachmentType));
            }
            // Saving the attachment makes its new content part of the parent message's pending
            // changes; the parent still needs its own SaveChanges.
            if (commitChanges)
            {
                hr = attachment.SaveChanges(IMAPIProp.FLAGS.ForceSave);
                if (hr != Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("SaveChanges on IAttachment failed with hr={0}", hr));
            }
        }
        #endregion

        #region private IAttachment AttachmentGet(IMessage message, uint number)
        /// <summary>
        /// Opens an attachment by number with the best access the store allows, registers it with
        /// _mo and returns it; the caller disposes it.
        /// </summary>
        private IAttachment AttachmentGet(IMessage message, uint number)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Intensive, new object[] { message, number }, Thread.CurrentThread.Name);

            IAttachment attachment = null;

            // Any failed open, such as a number with no attachment behind it, throws with the
            // returned hr.
            Error hr = message.OpenAttach(number, IAttachment.IID, IMessage.FLAGS.BestAccess, out attachment);
            if (hr != Error.Success)
                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenAttach on object IMessage failed with hr={0}", hr));

            _mo.Add(attachment);
            return attachment;
        }
        #endregion

        #region private void AttachmentRestore(IMessage message, XmlNode info)
        private void AttachmentRestore(IMessage message, XmlNode info)
        {
            AttachmentRestore(message, info, true);
        }
        #endregion

        #region private void AttachmentRestore(IMessage message, XmlNode info, bool commitChanges)
        /// <summary>
        /// Recreates one attachment from its XML description: reads the attachment number and
        /// method from the pr_props prop nodes, adds the attachment with the properties built from
        /// the node, reopens it by that number, loads its content from the file named in the Path
        /// attribute, and saves the message when commitChanges is set.
        /// </summary>
        private void AttachmentRestore(IMessage message, XmlNode info, bool commitChanges)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Intensive, new object[] { message, info, commitChanges }, Thread.CurrentThread.Name);

            // The attachment number comes from the prop node named ptagAttachNum and is used both
            // to add the attachment and to reopen it, so the two calls refer to the same
            // attachment.
            Object getValue = PropNodeGetValue(info.SelectSingleNode("pr_props/prop[@Name='ptagAttachNum']"));
            uint attachNum = Convert.ToUInt32(getValue);

            // The method value selects how AttachmentLoadFromFile reads the file, by-value stream
            // or embedded message storage.
            getValue = PropNodeGetValue(info.SelectSingleNode("pr_props/prop[@Name='PR_ATTACH_METHOD']"));
            uint type = Convert.ToUInt32(getValue);

            //now recreate new attachment into the message
            MapiTypes.Value[] values = ValueArrayFromXmlNodes(info);
            // The attachment is created before it is opened, since AttachmentLoadFromFile only
            // fills an existing attachment.
            AttachmentAdd(message, values, attachNum);

            IAttachment attachment = AttachmentGet(message, attachNum);
            using (attachment)
            {
                // A node without a Path attribute makes the indexer return null, so reading Value
                // throws before any file is opened.
                String filePath = info.Attributes["Path"].Value;
                // Uses the committing overload, so the attachment is saved here and the message
                // save below picks up its new content.
                AttachmentLoadFromFile(attachment, filePath, type);
                // With commitChanges false the message keeps the new attachment only as pending
                // changes until a later SaveChanges on it.
                if (commitChanges)
                {
                    Error hr = message.SaveChanges(IMAPIProp.FLAGS.ForceSave);
                    if (hr != Error.Success)
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("SaveChanges on object IMessage failed with hr={0}", hr));
                }
            }
        }
        #endregion
    }
}
