/*
 * Describes one MAPI item (mailbox, public folder, folder or message) selected for backup. Its
 * Type is stored in a MapiResourceDo that GetResourceDo returns. Name, ID and IDPath come from an
 * ELEMENT, a path or another MapiResourceDo, depending on the constructor. DisplayType and
 * DisplayPath turn these values into text for display.
 */
using GarneVio.Plugins.Enums;
using System;
using System.IO;
using GarneVio.Client.Shared.Common;
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Resources;
using GarneVio.Plugins.MAPI;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using System.Xml.Serialization;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Entities.Settings;
using GarneVio.Resources;

namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class ClientMAPIResource : Resource
    {
        #region Members

        private string _computerName;
        private bool _clearMailbox;

        #endregion

        /// <summary>
        /// Copies path, type, id and id path from the element. Type goes through the property into
        /// mapiResourceDo, which the field initializer has already created.
        /// </summary>
        private void ClassInitialize(ELEMENT element)
        {
            Name = element.Path;
            Type = (uint)element.Type;
            ID = element.ID;
            IDPath = element.IDPath;
        }

        public MapiResourceDo mapiResourceDo = new MapiResourceDo();

        #region CTOR

        public ClientMAPIResource()
        { }

        public ClientMAPIResource(ELEMENT element)
        {
            ClassInitialize(element);
        }

        public ClientMAPIResource(string path)
        {
            Name = path;
        }

        /// <summary>
        /// Sets only the computer name and the clear flag, and ClearMailbox depends on whether the
        /// server resource has exactly one folder file name. Name and Type keep their defaults.
        /// </summary>
        public ClientMAPIResource(ServerMAPIResource serverResource)
        {
            _computerName = serverResource.ComputerName;
            _clearMailbox = Helper.IIf(serverResource.FolderFileNames.Length == 1, false, true);
        }

        /// <summary>
        /// Copies id, path and type from the given object but keeps its own mapiResourceDo, so
        /// later changes to file do not reach this resource.
        /// </summary>
        public ClientMAPIResource(MapiResourceDo file) : this(file.Name)
        {            
            ID = file.Id;
            IDPath = file.Path;
            Type = file.Type;
        }
        #endregion

        #region Properties

        public bool ClearMailbox
        {
            get
            {
                return _clearMailbox;
            }
        }

        public string ComputerName
        {
            get
            {
                return _computerName;
            }
        }

        public string DisplayType
        {
            get
            {
                switch ((PluginBackupItemType)Type)
                {
                    case PluginBackupItemType.Mapi_Mailbox:
                        return "MAPI Mailbox";
                    case PluginBackupItemType.Mapi_PublicFolder:
                        return "MAPI Public Folder";
                    case PluginBackupItemType.Mapi_Folder:
                        return "MAPI Folder";
                    case PluginBackupItemType.Mapi_Message:
                        return "MAPI Message";
                    default:
                        return "Unknown";
                }
            }
        }

        public string DisplayPath
        {
            get
            {
                // When no separator is found, Name is shown unchanged; otherwise every separator
                // becomes a backslash.
                if (PathSeparator == null) return Name;
                return Name.Replace(PathSeparator, "\\");
            }
        }

        public string PathSeparator
        {
            get
            {
                return Helper.GetGUIDSeparator(Name);
            }
        }

        #endregion

        /// <summary>
        /// Returns the live instance, so changes made to it change this resource's Type. Unlike
        /// ClientExchangeStore, Name is not copied into it here.
        /// </summary>
        public override ResourceDo GetResourceDo()
        {
            return mapiResourceDo;
        }

        public UInt32 Type { get { return mapiResourceDo.Type; } set { mapiResourceDo.Type = value; } }
    }
}
