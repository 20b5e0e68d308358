/*
 * Reads MAPI folder contents into plain MESSAGE and ATTACHMENT records, and opens, tests and
 * queries folders by entry ID. FolderMessagesEnumerate walks a folder's contents table row by row.
 * For each row it opens the message, reads a fixed set of properties and fills a MESSAGE, calling
 * AttachmentsEnumerate and the recipient helpers for the rest. The FolderGet overloads open a
 * folder through the session, a message store or a parent folder, and each adds the folder it
 * opens to _mo. FolderPropertyGet reads a single property for most of the other helpers, and
 * FolderExists and IsFolderMoved build on FolderGet and FolderPropertyGet. Failures are raised as
 * MapiException with a MapiErrorCodes value, which callers such as FolderExists switch on.
 */
using System;
using System.Collections;
using System.Linq;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Diagnostics;

using MAPI33;
using MAPIPlugin.Helpers;

using MAPIPlugin.Wrapper;
using GarneVio.Diagnostics.Interfaces;

namespace MAPIPlugin.Wrapper
{
    public sealed partial class Mapi33Wrapper : IMapi, IDisposable
    {
        #region CDO helpers

        /// <summary>
        /// Returns one MESSAGE per row of the folder's contents table, in table order, or an empty
        /// array when PR_CONTENT_COUNT is zero or less. Opens each message in turn to fill in
        /// dates, flags, body, attachments and recipients. Throws MapiException when a MAPI call
        /// fails or when the table's row count differs from PR_CONTENT_COUNT.
        /// </summary>
        private MESSAGE[] FolderMessagesEnumerate(MAPI33.IMAPIFolder folder)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[] { folder },
                Thread.CurrentThread.Name);

            // This empty array is what the method returns when the folder reports no content, and
            // then no table is opened.
            MESSAGE[] messages = new MESSAGE[0];

            // See PR_CONTENT_COUNT
            object value = FolderPropertyGet(folder, MAPI33.Tags.PR_CONTENT_COUNT);
            // The two-argument FolderPropertyGet throws when the property is missing or null, so
            // value is never null here.
            int contentCount = Convert.ToInt32(value);

            if(contentCount > 0)
            {
                // Messages are gathered in an untyped list first and copied into the typed array
                // once the table has been read.
                ArrayList messageList = new ArrayList();

                Error hresult;
                IUnknown unk;
                MAPI33.IMAPITable table;
                int rowsCount;
                MapiTypes.Value[,] buffer;

                // Opens the folder's contents table. Every later step in this branch depends on
                // it, so failure aborts the whole enumeration.
                hresult = folder.OpenProperty(Tags.PR_CONTAINER_CONTENTS, MAPI33.IMAPITable.IID, 0, IMAPIProp.FLAGS.None, out unk);
                if(hresult != Error.Success)
                {
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                        "OpenProperty on object IMAPIFolder failed with hr=" + hresult.ToString());
                }
                table = (MAPI33.IMAPITable)unk;

                try
                {
                    rowsCount = 0;
                    hresult = table.GetRowCount(out rowsCount);
                    if(hresult != Error.Success)
                    {
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                            "GetRowCount on object IMAPITable failed with hr=" + hresult.ToString());
                    }

                    // Guards against the table and the folder property disagreeing, for example 6
                    // rows against a content count of 5. The method then throws FOLDERERROR
                    // instead of returning a partial list.
                    if(rowsCount != contentCount)
                    {
                        throw new MapiException(MapiErrorCodes.FOLDERERROR,
                            String.Format("Messages found {0} but expected {1}", rowsCount, contentCount));
                    }

                    // QueryRows may return fewer rows than requested, so the loop below reads the
                    // first batch from this buffer and refills it as needed.
                    hresult = table.QueryRows(rowsCount, MAPI33.IMAPITable.FLAGS.None, out buffer);
                    if(hresult != Error.Success)
                    {
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                            "QueryRows on object IMAPITable failed with hr=" + hresult.ToString());
                    }

                    // toReadCount tracks how many rows are still unread. It is used as the request
                    // size whenever a new batch is fetched.
                    int toReadCount = rowsCount;
                    int bufferIndex = 0;
                    for(int index = 0; index < rowsCount; index++)
                    {
                        // Once the current batch is used up, fetch the rest. For example, with 120
                        // rows and a first batch of 100, at index 100 bufferIndex equals 100 and
                        // QueryRows is asked for the remaining 20; bufferIndex then restarts at 0.
                        if(bufferIndex == buffer.GetLength(0))
                        {
                            hresult = table.QueryRows(toReadCount, MAPI33.IMAPITable.FLAGS.None, out buffer);
                            if(hresult != Error.Success)
                            {
                                throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                                    "QueryRows on object IMAPITable failed with hr=" + hresult.ToString());
                            }
                            bufferIndex = 0;
                        }

                        // Extracts the property values of row bufferIndex from the current batch.
                        MapiTypes.Value[] values = MakeValues(buffer, bufferIndex);
                        // Every string field starts as an empty string, so a property that is
                        // missing later leaves "" rather than null in these fields.
                        MESSAGE newMessage = new MESSAGE();
                        newMessage.Body = "";
                        newMessage.Subject = "";
                        newMessage.To = "";
                        newMessage.From = "";
                        newMessage.Cc = "";
                        newMessage.Sent = "";
                        newMessage.Received = "";
                        newMessage.Attachments = new ATTACHMENT[0];
                        newMessage.HasAttachments = false;
                        newMessage.AttachmentsFullList = "";
                        newMessage.IsRTF = false;

                        // The entry ID from the table row is used only to open the message. EID is
                        // later re-read from the message's own properties.
                        value = GetValueByTag(Tags.PR_ENTRYID, values);
                        ENTRYID entryID = ENTRYID.Create((byte[])value);

                        value = GetValueByTag(Tags.PR_SUBJECT, values);
                        if(value != null)
                        {
                            newMessage.Subject = (string)value;
                        }

                        // The message is disposed when the using block ends, after its properties,
                        // attachments and recipients have all been read.
                        IMessage message = MessageGet(folder, entryID);
                        using(message)
                        {
                            // The MESSAGE keeps a reference to the folder object that was passed
                            // in.
                            newMessage.Parent = folder;

                            // Outlook editor format of the message; 3 means RTF
                            const Tags PR_MSG_EDITOR_FORMAT = (Tags)0x59090003;

                            Tags[] tags = new Tags[] {
                                Tags.PR_ENTRYID,
                                Tags.PR_SENDER_ENTRYID,
                                Tags.PR_SENDER_ADDRTYPE,
                                Tags.PR_SENDER_EMAIL_ADDRESS,
                                Tags.PR_SENDER_NAME,
                                Tags.PR_DISPLAY_BCC,
                                Tags.PR_MESSAGE_SIZE,
                                Tags.PR_MESSAGE_CLASS,
                                Tags.PR_BODY,
                                Tags.PR_HASATTACH,
                                Tags.PR_MESSAGE_FLAGS,
                                Tags.PR_PROVIDER_SUBMIT_TIME,
                                Tags.PR_MESSAGE_DELIVERY_TIME,
                                Tags.PR_IMPORTANCE,
                                Tags.PR_CREATION_TIME,
                                Tags.PR_LAST_MODIFICATION_TIME,
                                PR_MSG_EDITOR_FORMAT
                            };
                            MapiTypes.Value[]values2;
                            // Requests all needed properties in one call. ErrorsReturned means
                            // some of them were unavailable; the message is still processed, and
                            // the missing values come back through GetValueByTag.
                            hresult = message.GetProps(tags, IMAPIProp.FLAGS.None, out values2);
                            if(hresult != Error.Success)
                            {
                                // Some properties may not be accessible; the message is still kept in the list.
                                if(hresult != Error.ErrorsReturned)
                                {
                                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                                        "GetProps on object IMessage failed with hr=" + hresult.ToString());
                                }
                                else
                                {
                                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[0],
                                        "Errors returned when loading message properties, not all properties accessible - Thread name: " +
                                        Thread.CurrentThread.Name);
                                }
                            }

                            // EID and its string form ID come from the opened message, not from
                            // the contents-table row.
                            value = GetValueByTag(Tags.PR_ENTRYID, values2);
                            newMessage.EID = ENTRYID.Create((byte[])value);
                            newMessage.ID = newMessage.EID.ToString();

                            value = GetValueByTag(Tags.PR_MESSAGE_FLAGS, values2);
                            // PR_MESSAGE_FLAGS is a bit field. Bit 0x0008 marks an unsent message,
                            // so IsSent is true when that bit is clear.
                            int icon = (int)value;
                            newMessage.IsSent = !((icon & 0x0008) == 0x0008);

                            // Sent is filled from the submit time when it exists. The delivery
                            // time fills Received only when there is no submit time and the
                            // message counts as sent, so in every other case Received stays "".
                            value = GetValueByTag(Tags.PR_PROVIDER_SUBMIT_TIME, values2);
                            if(value != null)
                            {
                                newMessage.Sent = Global.GetFormattedDateTime((DateTime)value);
                            }
                            else
                            {
                                if(newMessage.IsSent)
                                {
                                    value = GetValueByTag(Tags.PR_MESSAGE_DELIVERY_TIME, values2);
                                    if(value != null)
                                    {
                                        newMessage.Received = Global.GetFormattedDateTime((DateTime)value);
                                    }
                                }
                            }

                            // Bit 0x0001 of the same flags marks the message as read.
                            newMessage.IsRead = (icon & 0x0001) == 0x0001;

                            value = GetValueByTag(Tags.PR_SENDER_NAME, values2);
                            if(value != null)
                            {
                                newMessage.From = (string)value;
                            }

                            value = GetValueByTag(Tags.PR_DISPLAY_BCC, values2);
                            // Unlike Subject and From, Bcc and Class get no empty-string fallback,
                            // so whatever GetValueByTag yields, including null, is stored as is.
                            newMessage.Bcc = (string)value;

                            value = GetValueByTag(Tags.PR_MESSAGE_SIZE, values2);
                            // Convert.ToInt64 and Convert.ToUInt32 turn a null value into 0, so a
                            // missing size gives Size 0 and a missing importance gives the
                            // IMPORTANCE_TYPE value 0.
                            newMessage.Size = Convert.ToInt64(value);

                            value = GetValueByTag(Tags.PR_IMPORTANCE, values2);
                            newMessage.Importance = (IMPORTANCE_TYPE)Convert.ToUInt32(value);

                            value = GetValueByTag(Tags.PR_MESSAGE_CLASS, values2);
                            newMessage.Class = (string)value;

                            value = GetValueByTag(Tags.PR_CREATION_TIME, values2);
                            newMessage.Created = Global.GetFormattedDateTime((DateTime)value);

                            value = GetValueByTag(Tags.PR_LAST_MODIFICATION_TIME, values2);
                            newMessage.Modified = Global.GetFormattedDateTime((DateTime)value);
                            // Both times have already been formatted, so they are compared as
                            // strings, at the precision of GetFormattedDateTime. An unmodified
                            // message therefore ends up with an empty Modified field.
                            if(newMessage.Modified == newMessage.Created)
                            {
                                newMessage.Modified = "";
                            }

                            value = GetValueByTag(Tags.PR_BODY, values2);
                            if(value != null)
                            {
                                newMessage.Body = (string)value;
                            }

                            value = GetValueByTag(PR_MSG_EDITOR_FORMAT, values2);
                            if(value != null)
                            {
                                newMessage.IsRTF = Convert.ToUInt64(value) == 0x03;
                            }

                            // Attachments are read only for messages not flagged as RTF. An RTF
                            // message keeps HasAttachments false, an empty Attachments array and
                            // an empty AttachmentsFullList.
                            if(!newMessage.IsRTF)
                            {
                                value = GetValueByTag(Tags.PR_HASATTACH, values2);
                                newMessage.HasAttachments = (bool)value;
                                if(newMessage.HasAttachments)
                                {
                                    newMessage.Attachments = AttachmentsEnumerate(message);
                                    newMessage.AttachmentsFullList = BuildAttachmentsFullList(newMessage.Attachments);
                                }
                            }

                            // From, To and Cc are overwritten by SetMessageFromToCc only when the
                            // message has at least one recipient. Otherwise To and Cc stay "" and
                            // From keeps the sender name.
                            RECIPIENT[] recipients = MessageEnumerateRecipients(message);
                            if(recipients.Length > 0)
                            {
                                SetMessageFromToCc(recipients, ref newMessage);
                            }
                        }

                        messageList.Add(newMessage);

                        // Both counters advance together: bufferIndex moves within the current
                        // batch and toReadCount shrinks toward zero.
                        bufferIndex++;
                        toReadCount--;
                    }

                    unk.Dispose();
                }
                finally
                {
                    // The finally block disposes the table whether or not a row threw, so an
                    // exception part-way through leaks no table.
                    if(table != null)
                    {
                        table.Dispose();
                    }
                }

                // Copies the collected messages into the typed result array, keeping table order.
                messages = new MESSAGE[messageList.Count];
                for(int i = 0; i < messageList.Count; i++)
                {
                    messages[i] = (MESSAGE)messageList[i];
                }
            }

            return messages;
        }

        /// <summary>
        /// Converts each PAIR in the list through ValueSet into a value array of the same length
        /// and order. An element that is not a PAIR throws InvalidCastException at the cast.
        /// </summary>
        private MAPI33.MapiTypes.Value[] CreateValueArray(ArrayList list)
        {
            MAPI33.MapiTypes.Value[] values = new MAPI33.MapiTypes.Value[list.Count];
            for(int i = 0; i < list.Count; i++)
            {
                values[i] = ValueSet((PAIR)list[i]);
            }
            return values;
        }

        /// <summary>
        /// Builds a display string of "name (size)" entries joined by "; ". For example, a.txt of
        /// 10 bytes and b.pdf of 2048 bytes give "a.txt (10); b.pdf (2048)". No attachments gives
        /// "".
        /// </summary>
        private string BuildAttachmentsFullList(ATTACHMENT[] attachments)
        {
            string strFullList = "";
            ArrayList listStr = new ArrayList();
            // The element type passed to ToArray makes ArrayList produce a real string[], which
            // the cast and String.Join need.
            Type strType = Type.GetType("System.String");
            foreach(ATTACHMENT attachment in attachments)
            {
                listStr.Add(String.Format("{0} ({1})", attachment.FileName, attachment.Size));
            }
            if(listStr.Count > 0)
            {
                strFullList = String.Join("; ", (string[])(listStr.ToArray(strType)));
            }
            return strFullList;
        }

        /// <summary>
        /// Returns one ATTACHMENT per row of the message's attachment table, filled with the
        /// number, long file name and size. An empty table returns an empty array, and any failed
        /// MAPI call throws MapiException.
        /// </summary>
        private ATTACHMENT[] AttachmentsEnumerate(MAPI33.IMessage message)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[] { message },
                Thread.CurrentThread.Name);

            ATTACHMENT[] attachments = new ATTACHMENT[0];

            ArrayList list = new ArrayList();

            Error hresult;
            IUnknown unk;
            MAPI33.IMAPITable table;
            int rowsCount;
            MapiTypes.Value[,] buffer;

            hresult = message.OpenProperty(Tags.PR_MESSAGE_ATTACHMENTS, MAPI33.IMAPITable.IID, 0, IMAPIProp.FLAGS.None, out unk);
            if(hresult != Error.Success)
            {
                throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                    "OpenProperty on object IMessage failed with hr=" + hresult.ToString());
            }
            table = (MAPI33.IMAPITable)unk;

            try
            {
                rowsCount = 0;
                hresult = table.GetRowCount(out rowsCount);
                if(hresult != Error.Success)
                {
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                        "GetRowCount on object IMAPITable failed with hr=" + hresult.ToString());
                }
                // No attachments: return the empty array at once. The finally block still disposes
                // the table.
                if(rowsCount == 0)
                {
                    return attachments;
                }

                // All rows are requested in a single call. Unlike the message loop there is no
                // refetch, so the buffer must hold every row.
                hresult = table.QueryRows(rowsCount, MAPI33.IMAPITable.FLAGS.NoAdvance, out buffer);
                if(hresult != Error.Success)
                {
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                        "QueryRows on object IMAPITable failed with hr=" + hresult.ToString());
                }
                // When QueryRows returns fewer rows than the table holds, for example 250 of 300,
                // the method throws instead of returning a partial list.
                if(rowsCount > buffer.GetLength(0))
                {
                    throw new MapiException(MapiErrorCodes.UNKNOWERROR,
                        String.Format("Message contains more attachments({0}) than buffer({1}): batch " +
                        "fetching must be used", rowsCount, buffer.GetLength(0)));
                }

                for(int i = 0; i < rowsCount; i++)
                {
                    MapiTypes.Value[] values = MakeValues(buffer, i);
                    ATTACHMENT attachment = new ATTACHMENT();
                    attachment.FileName = "";
                    attachment.Size = 0;

                    // PR_ATTACH_NUM from the table row identifies the attachment for OpenAttach.
                    // The same number is stored in the result.
                    object value = GetValueByTag(Tags.PR_ATTACH_NUM, values);
                    attachment.Number = Convert.ToUInt32(value);

                    IAttachment attachmentObj;

                    hresult = message.OpenAttach(attachment.Number, MAPI33.IAttachment.IID,
                        MAPI33.IMessage.FLAGS.BestAccess, out attachmentObj);
                    if(hresult != Error.Success)
                    {
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                            "OpenAttach on object IMessage failed with hr=" + hresult.ToString());
                    }

                    using(attachmentObj)
                    {
                        Tags[] attachmentTags = new Tags[] {
                            Tags.PR_ATTACH_DATA_BIN,
                            Tags.PR_ATTACH_EXTENSION,
                            Tags.PR_ATTACH_FILENAME,
                            Tags.PR_ATTACH_LONG_FILENAME,
                            Tags.PR_ATTACH_LONG_PATHNAME,
                            Tags.PR_ATTACH_METHOD,
                            Tags.PR_ATTACH_NUM,
                            Tags.PR_ATTACH_PATHNAME,
                            Tags.PR_ATTACH_RENDERING,
                            Tags.PR_ATTACH_SIZE };
                        MapiTypes.Value[] attachProps;
                        // As with messages, ErrorsReturned only means some requested properties
                        // were unavailable. The attachment is still kept, and its missing fields
                        // keep their defaults.
                        hresult = attachmentObj.GetProps(attachmentTags, IMAPIProp.FLAGS.None, out attachProps);
                        if(hresult != Error.Success)
                        {
                            if(hresult != Error.ErrorsReturned)
                            {
                                throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                                    "GetProps on object IAttachment failed with hr=" + hresult.ToString());
                            }
                            else
                            {
                                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[0],
                                    "Errors returned when loading attachment properties, not all properties accessible - Thread name: " +
                                    Thread.CurrentThread.Name);
                            }
                        }

                        // The file name comes only from PR_ATTACH_LONG_FILENAME. When that is
                        // absent, FileName stays "" even though other name properties were
                        // requested.
                        value = GetValueByTag(Tags.PR_ATTACH_LONG_FILENAME, attachProps);
                        if(value != null)
                        {
                            attachment.FileName = (string)value;
                        }
                        value = GetValueByTag(Tags.PR_ATTACH_SIZE, attachProps);
                        // A missing size converts to 0.
                        attachment.Size = Convert.ToInt64(value);
                    }

                    list.Add(attachment);
                }

                unk.Dispose();
            }
            finally
            {
                if(table != null)
                {
                    table.Dispose();
                }
            }

            attachments = new ATTACHMENT[list.Count];
            for(int index = 0; index < list.Count; index++)
            {
                attachments[index] = (ATTACHMENT)list[index];
            }

            return attachments;
        }

        /// <summary>
        /// Opens the parent of the folder with this entry ID, without modify rights.
        /// </summary>
        private IMAPIFolder FolderGetParent(MAPI33.ENTRYID id)
        {
            return FolderGetParent(id, false);
        }

        /// <summary>
        /// The folder itself is opened only to read its parent ID, and the using block disposes it
        /// before the parent is returned.
        /// </summary>
        private IMAPIFolder FolderGetParent(MAPI33.ENTRYID id, bool makeModifiable)
        {
            using(var folder = FolderGet(id))
            {
                return FolderGetParent(folder, makeModifiable);
            }
        }

        private IMAPIFolder FolderGetParent(MAPI33.IMAPIFolder folder)
        {
            return FolderGetParent(folder, false);
        }

        /// <summary>
        /// Reads PR_PARENT_ENTRYID and opens that entry through the session. A missing or null
        /// parent ID throws, through the strict FolderPropertyGet overload.
        /// </summary>
        private IMAPIFolder FolderGetParent(MAPI33.IMAPIFolder folder, bool makeModifiable)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[] { folder, makeModifiable },
                Thread.CurrentThread.Name);

            object value = FolderPropertyGet(folder, Tags.PR_PARENT_ENTRYID);
            ENTRYID parentID = ENTRYID.Create((byte[])value);

            return FolderGet(parentID, makeModifiable);
        }

        /// <summary>
        /// Reads one folder property, throwing when it is null. A missing property throws only when
        /// failIfMissing is set.
        /// </summary>
        private object FolderPropertyGet(MAPI33.IMAPIFolder folder, MAPI33.Tags tag, bool failIfMissing)
        {
            return FolderPropertyGet(folder, tag, failIfMissing, true);
        }

        /// <summary>
        /// Strict form: throws when the property is missing or null, so callers can cast the result
        /// without a null check.
        /// </summary>
        private object FolderPropertyGet(MAPI33.IMAPIFolder folder, MAPI33.Tags tag)
        {
            return FolderPropertyGet(folder, tag, true, true);
        }

        /// <summary>
        /// Reads a single property. ErrorsReturned from GetProps means the property is unavailable,
        /// and the result then depends on the flags. For example, with failIfMissing false and
        /// failIfNull true, an unavailable property returns null, but a value that GetValueByTag
        /// resolves to null after a successful call still throws. Any other failed HRESULT always
        /// throws MAPICALLFAILED.
        /// </summary>
        private object FolderPropertyGet(MAPI33.IMAPIFolder folder, MAPI33.Tags tag, bool failIfMissing, bool failIfNull)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[] { folder, tag, failIfMissing, failIfNull },
                Thread.CurrentThread.Name);

            MAPI33.MapiTypes.Value[] values;
            Error hresult = folder.GetProps(new Tags[] { tag }, IMAPIProp.FLAGS.None, out values);
            if(hresult != Error.Success)
            {
                if(hresult == Error.ErrorsReturned)
                {
                    if(failIfMissing)
                    {
                        throw new MapiException(MapiErrorCodes.FOLDERERROR,
                            "Property " + tag.ToString() + " is not available");
                    }
                    return null;
                }
                throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                    "GetProps on object IMAPIFolder failed with hr=" + hresult.ToString());
            }

            object objValue = GetValueByTag(tag, values);
            if(failIfNull && objValue == null)
            {
                throw new MapiException(MapiErrorCodes.FOLDERERROR,
                    "Property " + tag.ToString() + " is null");
            }

            return objValue;
        }

        /// <summary>
        /// Looks the name up under parent and reports whether a folder was found. Only
        /// FOLDERNOTFOUND is treated as "does not exist"; every other MapiException is rethrown.
        /// </summary>
        private bool FolderExists(string name, MAPI33.IMAPIFolder parent)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[] { name, parent },
                Thread.CurrentThread.Name);

            MAPI33.IMAPIFolder folder = null;
            bool exists = false;
            try
            {
                folder = FolderLookUp(name, parent, false, false);
            }
            catch(MapiException ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[0], Thread.CurrentThread.Name,
                    ex.Message, ex.StackTrace);

                if(ex.Code != MapiErrorCodes.FOLDERNOTFOUND)
                {
                    throw;
                }
            }
            finally
            {
                // The result is decided in finally, so a folder that was found is both counted and
                // disposed here.
                if(folder != null)
                {
                    exists = true;
                    folder.Dispose();
                }
            }

            return exists;
        }

        /// <summary>
        /// Reports whether the folder with this ID can be opened under the given parent and still
        /// has that parent. A null parentID means the store's subtree folder is used as the parent.
        /// </summary>
        private bool FolderExists(MAPI33.ENTRYID id, MAPI33.ENTRYID parentID, MAPI33.IMsgStore store)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[] { id, parentID, store },
                Thread.CurrentThread.Name);

            MAPI33.IMAPIFolder parent = null;
            MAPI33.IMAPIFolder folder = null;
            bool exists = false;

            try
            {
                if(parentID == null)
                {
                    parent = GetStoreSubtreeFolder(store);
                }
                else
                {
                    parent = FolderGet(parentID);
                }

                // The using block disposes the parent on every path, including the early return
                // and rethrows below.
                using(parent)
                {
                    try
                    {
                        folder = FolderGet(id, parent);
                    }
                    catch(MapiException ex)
                    {
                        DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[0], Thread.CurrentThread.Name,
                            ex.Message, ex.StackTrace);

                        if(ex.Code != MapiErrorCodes.FOLDERNOTFOUND)
                        {
                            throw;
                        }
                        // A folder that cannot be found under the parent does not exist. The
                        // finally block has nothing to dispose, because folder is still null.
                        return false;
                    }
                    // A folder that opened but whose recorded parent differs from this parent is
                    // treated as not existing.
                    exists = !IsFolderMoved(folder, parent);
                }
            }
            finally
            {
                if(folder != null)
                {
                    folder.Dispose();
                }
            }

            return exists;
        }

        /// <summary>
        /// Opens a folder through the session, read-only.
        /// </summary>
        private MAPI33.IMAPIFolder FolderGet(MAPI33.ENTRYID id)
        {
            return FolderGet(id, false);
        }

        /// <summary>
        /// Opens any folder by entry ID through the session held by _g, with modify rights when
        /// asked. A failed call, or an entry that is not a folder, throws MapiException.
        /// </summary>
        private MAPI33.IMAPIFolder FolderGet(MAPI33.ENTRYID id, bool makeModifiable)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[] { id, makeModifiable },
                Thread.CurrentThread.Name);

            MAPI33.IMAPIFolder folder = null;

            MAPI33.MAPI.TYPE type = default(MAPI33.MAPI.TYPE);
            IUnknown unk = null;
            try
            {
                Error hresult = _g.Session.OpenEntry(id, MAPI33.IMAPIFolder.IID, (makeModifiable == true ?
                    MAPI33.IMAPISession.FLAGS.Modify : MAPI33.IMAPISession.FLAGS.None), ref type, ref unk);
                if(hresult != Error.Success)
                {
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                        "OpenEntry on object IMAPISession failed with hr=" + hresult.ToString());
                }
                if(type != MAPI33.MAPI.TYPE.Folder)
                {
                    throw new MapiException(MapiErrorCodes.FOLDERERROR, "Not a folder");
                }

                folder = (MAPI33.IMAPIFolder)unk;
                _mo.Add(folder);
            }
            finally
            {
                if(unk != null)
                {
                    unk.Dispose();
                }
            }

            return folder;
        }

        /// <summary>
        /// Opens a folder through the store, passing a null entry ID.
        /// </summary>
        private MAPI33.IMAPIFolder FolderGet(MAPI33.IMsgStore store)
        {
            return FolderGet(store, null, false);
        }

        private MAPI33.IMAPIFolder FolderGet(MAPI33.IMsgStore store, ENTRYID id)
        {
            return FolderGet(store, id, false);
        }

        /// <summary>
        /// Same pattern as the session overload, but the entry is opened through the given message
        /// store and the store's Modify flag is used.
        /// </summary>
        private MAPI33.IMAPIFolder FolderGet(MAPI33.IMsgStore store, ENTRYID id, bool makeModifiable)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[] { store, id, makeModifiable },
                Thread.CurrentThread.Name);

            MAPI33.IMAPIFolder folder = null;

            MAPI33.MAPI.TYPE type = default(MAPI33.MAPI.TYPE);
            IUnknown unk = null;
            try
            {
                Error hresult = store.OpenEntry(id, MAPI33.IMAPIFolder.IID,
                    (makeModifiable == true ? MAPI33.IMsgStore.FLAGS.Modify : MAPI33.IMsgStore.FLAGS.None), ref type, ref unk);
                if(hresult != Error.Success)
                {
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                        "OpenEntry on object IMsgStore failed with hr=" + hresult.ToString());
                }
                if(type != MAPI33.MAPI.TYPE.Folder)
                {
                    throw new MapiException(MapiErrorCodes.FOLDERERROR, "Not a folder");
                }

                folder = (MAPI33.IMAPIFolder)unk;
                _mo.Add(folder);
            }
            finally
            {
                if(unk != null)
                {
                    unk.Dispose();
                }
            }

            return folder;
        }

        /// <summary>
        /// Opens the parent folder just to open the child through it; the using block disposes the
        /// parent once the child is returned.
        /// </summary>
        private MAPI33.IMAPIFolder FolderGet(MAPI33.ENTRYID id, MAPI33.ENTRYID parentID)
        {
            using(var parent = (IMAPIFolder)FolderGet(parentID))
            {
                return FolderGet(id, parent);
            }
        }

        private MAPI33.IMAPIFolder FolderGet(MAPI33.ENTRYID id, MAPI33.IMAPIFolder parent)
        {
            return FolderGet(id, parent, false);
        }

        /// <summary>
        /// Opens a child folder through its parent container. NotFound is mapped to FOLDERNOTFOUND
        /// so that FolderExists can tell a missing folder apart from other failures.
        /// </summary>
        private MAPI33.IMAPIFolder FolderGet(MAPI33.ENTRYID id, MAPI33.IMAPIFolder parent, bool makeModifiable)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.All, new object[] { id, parent, makeModifiable },
                Thread.CurrentThread.Name);

            MAPI33.IMAPIFolder folder = null;

            MAPI33.MAPI.TYPE type = default(MAPI33.MAPI.TYPE);
            IUnknown unk = null;
            try
            {
                // Without makeModifiable, the BestAccess value from the store flags is passed,
                // cast to the container flag type.
                Error hresult = parent.OpenEntry(id, MAPI33.IMAPIFolder.IID,
                    (MAPI33.IMAPIContainer.FLAGS)Global.IIf(makeModifiable, MAPI33.IMAPIContainer.FLAGS.Modify, MAPI33.IMsgStore.FLAGS.BestAccess),
                    ref type, ref unk);
                if(hresult != Error.Success)
                {
                    switch(hresult)
                    {
                        case MAPI33.Error.NotFound:
                            throw new MapiException(MapiErrorCodes.FOLDERNOTFOUND,
                                "OpenEntry on object IMAPIFolder failed with hr=" + hresult.ToString());
                        default:
                            throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
                                "OpenEntry on object IMAPIFolder failed with hr=" + hresult.ToString());
                    }
                }
                if(type != MAPI33.MAPI.TYPE.Folder)
                {
                    throw new MapiException(MapiErrorCodes.FOLDERERROR, "Entry is not a folder");
                }

                folder = (MAPI33.IMAPIFolder)unk;
                _mo.Add(folder);
            }
            finally
            {
                if(unk != null)
                {
                    unk.Dispose();
                }
            }

            return folder;
        }

        /// <summary>
        /// Compares the parent's own entry ID bytes with the folder's recorded parent ID bytes. It
        /// returns true when Global.IsSameArray reports that they differ. Both reads use the strict
        /// FolderPropertyGet, so a missing ID throws instead of giving a result.
        /// </summary>
        private bool IsFolderMoved(MAPI33.IMAPIFolder folder, MAPI33.IMAPIFolder parent)
        {
            object value = FolderPropertyGet(parent, Tags.PR_ENTRYID);
            byte[] parentEntryID = (byte[])value;

            value = FolderPropertyGet(folder, Tags.PR_PARENT_ENTRYID);
            byte[] parentEntryIDProperty = (byte[])value;
            return !Global.IsSameArray(parentEntryID, parentEntryIDProperty);
        }

        /// <summary>
        /// Opens a message by entry ID without modify rights, by delegating with false.
        /// </summary>
        private MAPI33.IMessage MessageGet(MAPI33.ENTRYID entryID)
        {
            return MessageGet(entryID, false);
        }

        #endregion
    }
}
