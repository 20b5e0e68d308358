/*
 * A [Serializable] Resources collection that adds only a default constructor. All listing, lookup
 * and Clear behavior, including the empty DeletePermanently, comes from the base.
 */
using System;

//3rd party libs
using Xceed.FileSystem;
using Xceed.Zip;

//garnevio objects
using GarneVio.Diagnostics;
using GarneVio.Plugins;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Resources;
using GarneVio.Service.Communication;
using GarneVio.Business.Backuper;
using GarneVio.DomainObjects;

namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class ServerExchangeStorageGroup : Resources
    {
        #region Constructor
        public ServerExchangeStorageGroup() : base()
        {
        }


        #endregion
    }
}
