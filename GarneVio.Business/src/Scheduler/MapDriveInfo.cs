/*
 * Represents a mapped network drive resource. The drive, network source and stored credential
 * strings live in a wrapped MapDriveInfoDo, while the plain Login and Password stay only on this
 * object and are excluded from XML serialization. Call CryptDataForSave to fill the Crypted
 * properties before saving, and DecryptDataAfterLoad to rebuild the plain values after loading.
 * Both pass through the same keyed XOR helper, combined with Base64 encoding or decoding.
 */
using GarneVio.DomainObjects.MapDrives.Encriptor;
using System;
using System.Xml.Serialization;
using GarneVio.Business.ResourceModel;
using GarneVio.Client.Shared.Text;
using GarneVio.DomainObjects.MapDrives;

namespace GarneVio.Business.Scheduler
{
    [Serializable]
    public class MapDriveInfo : Resource
    {
        #region Constants ------------------------------------------------------------

        private const string Key = "YOUR-ENCRYPTION-KEY";

        #endregion

        #region Properties

        public string Drive
        {
            get { return MapDriveInfoDo.Drive; }
            set { MapDriveInfoDo.Drive = value; }
        }

        public string NetworkSource
        {
            get { return MapDriveInfoDo.NetworkSource; }
            set { MapDriveInfoDo.NetworkSource = value; }
        }

        public string CryptedLogin
        {
            get { return MapDriveInfoDo.CryptedLogin; }
            set { MapDriveInfoDo.CryptedLogin = value; }
        }

        public string CryptedPassword
        {
            get { return MapDriveInfoDo.CryptedPassword; }
            set { MapDriveInfoDo.CryptedPassword = value; }
        }

        /// <summary>
        /// Not serialized, so only CryptedLogin reaches the XML; after loading, this stays unset
        /// until DecryptDataAfterLoad is called.
        /// </summary>
        [XmlIgnore]
        public string Login { get; set; }

        [XmlIgnore]
        public string Password { get; set; }
        #endregion

        #region Variables ------------------------------------------------------------

        /// <summary>
        /// Backing object for Drive, NetworkSource and both Crypted properties; it is initialized
        /// here so their setters work from either constructor.
        /// </summary>
        public MapDriveInfoDo MapDriveInfoDo = new MapDriveInfoDo();

        #endregion

        #region Constructors------------------------------------------------------------

        public MapDriveInfo() { }

        /// <summary>
        /// Copies the four stored values into this object's own MapDriveInfoDo rather than keeping
        /// the passed instance; Login and Password remain null until DecryptDataAfterLoad runs.
        /// </summary>
        public MapDriveInfo(MapDriveInfoDo mapDriveInfoDo)
        {
            Drive = mapDriveInfoDo.Drive;
            NetworkSource = mapDriveInfoDo.NetworkSource;
            CryptedLogin = mapDriveInfoDo.CryptedLogin;
            CryptedPassword = mapDriveInfoDo.CryptedPassword;
        }

        #endregion

        #region Private methods ------------------------------------------------------------

        /// <summary>
        /// Null or empty input returns an empty string without calling XOREncript; the same call is
        /// used for both saving and loading.
        /// </summary>
        private static string CryptData(string s)
        {
            if (!string.IsNullOrEmpty(s)) return Encriptor.XOREncript(s, Key);
            return string.Empty;
        }
        #endregion

        #region Public methods ------------------------------------------------------------

        public void CryptDataForSave()
        {
            CryptedLogin = Encriptor.EncodeTo64(CryptData(Login));
            CryptedPassword = Encriptor.EncodeTo64(CryptData(Password));
        }

        public void DecryptDataAfterLoad()
        {
            Login = CryptData(Encriptor.DecodeFrom64(CryptedLogin));
            Password = CryptData(Encriptor.DecodeFrom64(CryptedPassword));
        }

        public MapDriveInfoDo GetMapDriveDo()
        {
            return MapDriveInfoDo;
        }

        public override string ToString()
        {
            return MapDriveInfoDo.ToString();
        }

        #endregion
    }
}
