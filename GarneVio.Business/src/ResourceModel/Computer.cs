/*
 * A server machine with its folders, Exchange server and MAPI resources, each created for that
 * computer name. The MAPI list is refreshed lazily, once, when first needed.
 */
using System;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;

namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class Computer : Resource
    {
        public readonly ServerFolders Folders;
        public readonly ServerExchangeServer ExchangeServer;
        private ServerMAPIResources _mapiResource;

        public Computer(string name) : base(name)
        {
            Folders = new ServerFolders(name);
            ExchangeServer = new ServerExchangeServer(name);
            _mapiResource = new ServerMAPIResources(name);
        }

        public ServerMAPIResources MAPI
        {
            get
            {
                // Uses the global service settings. MapiClientRefresh does the same with settings
                // the caller passes, and whichever runs first decides the contents.
                if (!_mapiResource.IsRefreshed)
                {
                    _mapiResource.Refresh(Singleton<ServiceSettingsEngine>.Instance.Settings);
                }
                return _mapiResource;
            }
            set
            {
                _mapiResource = value;
            }
        }

        public void MapiClientRefresh(ServiceSettings settings)
        {
            if (!_mapiResource.IsRefreshed)
            {
                _mapiResource.Refresh(settings);
            }
        }
    }
}
