/*
 * Holds the restore command's item list, destination and key under RestoreConstants keys, and
 * validates the key, the list and then each item.
 */
using System.Collections;
using GarneVio.ConsoleHelper.Base;
using GarneVio.ConsoleHelper.Exceptions;


namespace GarneVio.ConsoleHelper.Commands.Restore
{
    public class RestoreParameters : CommandParameters, IVerifier
    {
        #region public constructors
        public RestoreParameters(ArrayList items, string destionation, string key)
        {
            this[RestoreConstants.Resources] = items;
            this[RestoreConstants.Destionation] = destionation;
            this[RestoreConstants.Key] = key;
        }
        #endregion

        #region properties
        public ArrayList Resources
        {
            get { return this[RestoreConstants.Resources] as ArrayList; }   
        }

        public string Destionation
        {
            get { return this[RestoreConstants.Destionation] as string; }
        }

        public string Key
        {
			get { return this[ RestoreConstants.Key ] as string; }
        }

        #endregion
        #region IVerifier Members
        /// <summary>
        /// The order decides which error is reported: the key is checked first, then an empty list
        /// raises SourcesNotSpecifiedException, then each item validates itself. The foreach casts
        /// every element to IVerifier, so each item must implement it, as FileVersionParameters
        /// does.
        /// </summary>
        public void Validate()
        {
            if(!Helper.IsContainsData(Key))
            {
                throw new
                    VerifyException("/KEY");
            }
            if(Resources.Count == 0)
            {
                throw new SourcesNotSpecifiedException(RestoreConstants.CommandName);
            }
            foreach(IVerifier resource in Resources)
            {
                resource.Validate();
            }
            
        }

        #endregion

     }
}
