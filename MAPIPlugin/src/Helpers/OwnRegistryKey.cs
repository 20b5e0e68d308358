/*
 * Wraps one registry subkey opened under a caller-supplied root and offers existence checks,
 * creation, typed reads with fallbacks, and add-only writes. The constructors open the key once
 * through ClassInitialize, and Exists, HasValue and the GetData overloads then read through that
 * managed key. String values are written through the managed key. Int and long values go through
 * native advapi32 calls: the hive is found from the key's full name, mapped to a predefined
 * handle, and the path is reopened under it with set-value access. Dispose closes only the opened
 * subkey, never the root or the cached hive key.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace MAPIPlugin.Helpers
{
    public class OwnRegistryKey : IDisposable
    {
        #region DLL_IMPORTS
        
        // http://msdn.microsoft.com/en-us/library/ms724875%28VS.85%29.aspx
        [System.Runtime.InteropServices.DllImportAttribute("advapi32.dll", EntryPoint = "RegOpenKeyExW", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int RegOpenKeyEx(IntPtr hKey, string lpSubKey, uint ulOptions, uint samDesired, ref IntPtr phkResult);

        // http://msdn.microsoft.com/en-us/library/ms724837%28v=VS.85%29.aspx
        [System.Runtime.InteropServices.DllImportAttribute("advapi32.dll", EntryPoint = "RegCloseKey", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int RegCloseKey(IntPtr hKey);

        // http://msdn.microsoft.com/en-us/library/ms724923(v=vs.85).aspx
        [System.Runtime.InteropServices.DllImportAttribute("advapi32.dll", EntryPoint = "RegSetValueExW", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern int RegSetValueEx(IntPtr hKey, string lpValueName, UInt32 Reserved, UInt32 dwType, IntPtr lpData, UInt32 cbData);
        
        /// <summary>
        /// Handles passed to RegOpenKeyEx as the parent key; GetMainKeyHandle selects one by
        /// matching the hive name.
        /// </summary>
        private enum HKEY_ : int
        {
            LOCAL_MACHINE = -2147483646,
            CLASSES_ROOT = -2147483648,
            CURRENT_USER = -2147483647,
            USERS = -2147483645,
            PERFORMANCE_DATA = -2147483644,
            CURRENT_CONFIG = -2147483643,
            DYN_DATA = -2147483642
        }
        private enum KEY_ : UInt32
        {
            /// <summary>
            /// Access mask used when reopening the key for a native write; it grants only the right
            /// to set values.
            /// </summary>
            SET_VALUE = 0x0002
        }
        /// <summary>
        /// Value type codes handed to RegSetValueEx: the long overload writes REG_QWORD with 8
        /// bytes and the int overload writes DWORD with 4 bytes.
        /// </summary>
        private enum REG_ : int
        {
            REG_QWORD = 11,
            DWORD = 4
        }
        private enum CONSTANTS : UInt32
        {
            /// <summary>
            /// The result of every native call is compared against this, and any other result
            /// becomes a MapiException that carries the code.
            /// </summary>
            ERROR_SUCCESS = 0x0
        }
        #endregion DLL_IMPORTS
        /// <summary>
        /// The opened subkey, or null when the path did not exist at construction; Create replaces
        /// it.
        /// </summary>
        private Microsoft.Win32.RegistryKey _key = null;
        /// <summary>
        /// Owned by the caller; Dispose never closes it.
        /// </summary>
        private Microsoft.Win32.RegistryKey _root = null;
        /// <summary>
        /// Lazy cache filled on first read of MainKey.
        /// </summary>
        private Microsoft.Win32.RegistryKey _mainKey = null;
        /// <summary>
        /// Trimmed path relative to _root; the native writes pass it to RegOpenKeyEx relative to
        /// the hive handle, so they reach the same key only when _root is a hive root.
        /// </summary>
        private string _path = null;
        /// <summary>
        /// Set at construction and never changed, not even by Create; AddValue refuses to write
        /// while it is false.
        /// </summary>
        private bool _modifiable = false;

        /// <summary>
        /// Convert registry key name to the main key if possible
        /// </summary>
        /// <returns></returns>
        private RegistryKey GetMainKey()
        {
            RegistryKey result = null;
            // The first backslash-separated segment of the full key name is the hive, e.g.
            // HKEY_CURRENT_USER\Software\App yields HKEY_CURRENT_USER, which is compared with each
            // static hive's Name. This reads _key, so it fails when the key does not exist.
            string[] sKey = Global.Split(_key.Name, "\\", true);
            if (sKey[0] == Microsoft.Win32.Registry.ClassesRoot.Name)
            {
                result = Microsoft.Win32.Registry.ClassesRoot;
            }
            else if (sKey[0] == Microsoft.Win32.Registry.CurrentUser.Name)
            {
                result = Microsoft.Win32.Registry.CurrentUser;
            }
            else if (sKey[0] == Microsoft.Win32.Registry.LocalMachine.Name)
            {
                result = Microsoft.Win32.Registry.LocalMachine;
            }
            else if (sKey[0] == Microsoft.Win32.Registry.Users.Name)
            {
                result = Microsoft.Win32.Registry.Users;
            }
            else if (sKey[0] == Microsoft.Win32.Registry.CurrentConfig.Name)
            {
                result = Microsoft.Win32.Registry.CurrentConfig;
            }
            else if (sKey[0] == Microsoft.Win32.Registry.DynData.Name)
            {
                result = Microsoft.Win32.Registry.DynData;
            }
            else if (sKey[0] == Microsoft.Win32.Registry.PerformanceData.Name)
            {
                result = Microsoft.Win32.Registry.PerformanceData;
            }
            else
            {
                // An unrecognised prefix is reported as a registry error instead of returning
                // null.
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, string.Format("Unhandled Registry main key: {0}", _key.Name));
            }

            return result;
        }

        /// <summary>
        /// Returns the main key handle
        /// </summary>
        /// <param name="mainKey"></param>
        /// <returns></returns>
        private int GetMainKeyHandle(RegistryKey mainKey)
        {
            // Uses the same first-segment match as GetMainKey, applied to MainKey's name, and
            // returns the matching HKEY_ value for AddValue to wrap in an IntPtr.
            string[] sKey = Global.Split(MainKey.Name, "\\", true);
            int handle = 0;
            if (sKey[0] == Microsoft.Win32.Registry.ClassesRoot.Name)
            {
                handle = (int)(HKEY_.CLASSES_ROOT);
            }
            else if (sKey[0] == Microsoft.Win32.Registry.CurrentUser.Name)
            {
                handle = (int)(HKEY_.CURRENT_USER);
            }
            else if (sKey[0] == Microsoft.Win32.Registry.LocalMachine.Name)
            {
                handle = (int)(HKEY_.LOCAL_MACHINE);
            }
            else if (sKey[0] == Microsoft.Win32.Registry.Users.Name)
            {
                handle = (int)(HKEY_.USERS);
            }
            else if (sKey[0] == Microsoft.Win32.Registry.CurrentConfig.Name)
            {
                handle = (int)(HKEY_.CURRENT_CONFIG);
            }
            else if (sKey[0] == Microsoft.Win32.Registry.DynData.Name)
            {
                handle = (int)(HKEY_.DYN_DATA);
            }
            else if (sKey[0] == Microsoft.Win32.Registry.PerformanceData.Name)
            {
                handle = (int)(HKEY_.PERFORMANCE_DATA);
            }
            else
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, string.Format("Unhandled Registry main key: {0}", MainKey.Name));
            }
            return handle;
        }

        private void ClassInitialize(
            Microsoft.Win32.RegistryKey root, 
            string path, 
            bool modifiable)
        {
            // A null path throws here on Trim before anything is opened.
            _path = path.Trim();
            _modifiable = modifiable;
            _root = root;
            // OpenSubKey returns null for a missing key instead of throwing, and that null is what
            // Exists reports; write access is requested only when modifiable is true.
            _key = _root.OpenSubKey(path, modifiable);
        }

        #region CONSTRUCTORS

        public OwnRegistryKey(
            Microsoft.Win32.RegistryKey root,
            string path
            )
        {
            // Read-only variant, so AddValue always refuses on this instance.
            ClassInitialize(root, path, false);
        }

        public OwnRegistryKey(
            Microsoft.Win32.RegistryKey root,
            string path,
            bool modifiable
        )
        {
            ClassInitialize(root, path, modifiable);
        }
        #endregion CONSTRUCTORS

        #region IDisposable Members

        /// <summary>
        /// Closes the registry key if needed
        /// </summary>
        public void Dispose()
        {
            // Close errors are swallowed so that Dispose never throws; _key keeps its reference
            // afterwards, so Exists still reports true.
            try
            {
                if (_key != null)
                {
                    _key.Close();
                }
            }
            catch
            {
                // ignore all
            }
        }

        #endregion
        /// <summary>
        /// Returns the main key as "RegistryKey" object
        /// </summary>
        public Microsoft.Win32.RegistryKey MainKey
        {
            get
            {
                // Computed once and reused; because GetMainKey reads _key, the first access needs
                // the key to exist.
                if (_mainKey == null)
                {
                    RegistryKey key = GetMainKey();
                    _mainKey = key;
                }

                return _mainKey;
            }
        }

        /// <summary>
        /// Returns whether the key is modifiable
        /// </summary>
        public bool Modifiable
        {
            get
            {
                return _modifiable;
            }
        }

        /// <summary>
        /// Returns the full registry path
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }
        }

        /// <summary>
        /// Returns whether the key exists
        /// </summary>
        public bool Exists
        {
            get
            {
                // Reflects the state at construction or after Create; it does not check the
                // registry again.
                return _key != null;
            }
        }

        /// <summary>
        /// Creates a registry key without default data
        /// </summary>
        public void Create()
        {
            Create(null);
        }

        /// <summary>
        /// Creates a registry key with default data
        /// </summary>
        /// <param name="defaultData"></param>
        public void Create(object defaultData)
        {
            // CreateSubKey opens the key if it already exists and otherwise creates it together
            // with any missing parents, and returns a writable key that becomes _key.
            _key = _root.CreateSubKey(_path);
            if (defaultData != null)
            {
                // The default data goes to the value named by STR_EMPTY through the managed
                // SetValue, so its registry type is inferred from the object's runtime type.
                _key.SetValue(Classes.Constants.STR_EMPTY, defaultData);
            }
        }

        /// <summary>
        /// Adds a value
        /// </summary>
        /// <param name="name"></param>
        /// <param name="data"></param>
        public void AddValue(string name, long data)
        {
            // The checks run in a fixed order: missing key, existing value name, then the
            // modifiable flag, so an existing name is reported even on a read-only key. Values can
            // only be added, never overwritten.
            name = name.Trim();

            if (_key == null)
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, "Key not set");
            }
            if (this.HasValue(name))
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, string.Format("Value '{0}' already exists", name));
            }
            if (this._modifiable == false)
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, "Key is not set as modifiable");
            }

            // Wir brauchen für den Schreibvorgang einen kompletten Zugriff auf den Registry-Key
            IntPtr hkResult = new IntPtr(GetMainKeyHandle(MainKey));
            // hkResult starts as the hive handle and is passed by ref, so on success RegOpenKeyEx
            // overwrites it with the handle of Path opened under that hive, and every later call
            // uses this subkey handle.
            int lResult = RegOpenKeyEx(hkResult, Path, 0, (uint)KEY_.SET_VALUE, ref hkResult);
            if (lResult != (int)CONSTANTS.ERROR_SUCCESS)
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, string.Format("RegOpenKeyEx failed with result {0}", lResult));
            }

            // Nun schreiben wir den Wert in den Registry-Key
            IntPtr ptrData = System.Runtime.InteropServices.Marshal.AllocHGlobal(8);
            // The long is copied into an 8-byte unmanaged buffer so that RegSetValueEx receives
            // the raw bytes and stores them under the REG_QWORD type code.
            System.Runtime.InteropServices.Marshal.WriteInt64(ptrData, data);
            lResult = RegSetValueEx(hkResult, name, 0, (uint)REG_.REG_QWORD, (IntPtr)ptrData, (uint)8);
            if (lResult != (int)CONSTANTS.ERROR_SUCCESS)
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, string.Format("RegSetKeyValue failed with result {0}", lResult));
            }

            // The buffer is released once the value is written; the native handle is closed next,
            // and a nonzero close result is also raised as an error.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrData);

            lResult = RegCloseKey(hkResult);
            if (lResult != (int)CONSTANTS.ERROR_SUCCESS)
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, string.Format("RegCloseKeyValue failed with result {0}", lResult));
            }
        }

        /// <summary>
        /// Adds a value
        /// </summary>
        /// <param name="name"></param>
        /// <param name="data"></param>
        public void AddValue(string name, int data)
        {
            // Same checks and native path as the long overload, except that the value is written
            // as a 4-byte DWORD.
            name = name.Trim();

            if (_key == null)
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, "Key not set");
            }
            if (this.HasValue(name))
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, string.Format("Value '{0}' already exists", name));
            }
            if (this._modifiable == false)
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, "Key is not set as modifiable");
            }

            // Wir brauchen für den Schreibvorgang einen kompletten Zugriff auf den Registry-Key
            IntPtr hkResult = new IntPtr(GetMainKeyHandle(MainKey));
            int lResult = RegOpenKeyEx(hkResult, Path, 0, (uint)KEY_.SET_VALUE, ref hkResult);
            if (lResult != (int)CONSTANTS.ERROR_SUCCESS)
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, string.Format("RegOpenKeyEx failed with result {0}", lResult));
            }

            // Nun schreiben wir den Wert in den Registry-Key
            IntPtr ptrData = System.Runtime.InteropServices.Marshal.AllocHGlobal(4);
            System.Runtime.InteropServices.Marshal.WriteInt32(ptrData, data);
            lResult = RegSetValueEx(hkResult, name, 0, (uint)REG_.DWORD, (IntPtr)ptrData, (uint)4);
            if (lResult != (int)CONSTANTS.ERROR_SUCCESS)
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, string.Format("RegSetKeyValue failed with result {0}", lResult));
            }

            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrData);

            lResult = RegCloseKey(hkResult);
            if (lResult != (int)CONSTANTS.ERROR_SUCCESS)
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, string.Format("RegCloseKeyValue failed with result {0}", lResult));
            }
        }

        /// <summary>
        /// Adds a value
        /// </summary>
        /// <param name="name"></param>
        /// <param name="data"></param>
        public void AddValue(string name, string data)
        {
            // Same checks as the numeric overloads, but the write goes through the managed _key,
            // which is writable only if it was opened with modifiable true or returned by Create.
            name = name.Trim();
            if (_key == null)
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, "Key not set");
            }
            if (this.HasValue(name))
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, string.Format("Value '{0}' already exists", name));
            }
            if (this._modifiable == false)
            {
                throw new MapiException(MapiErrorCodes.REGISTRYERROR, "Key is not set as modifiable");
            }

            _key.SetValue(name, data);
        }

        /// <summary>
        /// Returns whether the value name exists
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool HasValue(string name)
        {
            // A value counts as present when GetValue returns non-null, and the answer is false
            // when no key is open. A null name throws on Trim.
            name = name.Trim();
            return _key != null && _key.GetValue(name) != null;
        }

        /// <summary>
        /// Returns the data behind value name, returning null if not exist
        /// </summary>
        /// <param name="valueName"></param>
        /// <returns></returns>
        public string GetData(string valueName)
        {
            // Passing null as the fallback means a missing value yields null.
            return GetData(valueName, null);
        }

        /// <summary>
        /// Returns the data behind value name, returning default data if not exist
        /// </summary>
        /// <param name="valueName"></param>
        /// <param name="defaultData"></param>
        /// <returns></returns>
        public string GetData(string valueName, string defaultData)
        {
            string result = defaultData;
            valueName = valueName.Trim();
            // HasValue has already confirmed the value, so the fallback passed to GetValue is not
            // reached here; ToString turns any stored type into text, e.g. a DWORD 42 becomes
            // "42".
            if (this.HasValue(valueName))
            {
                object value = _key.GetValue(valueName, defaultData);
                result = value.ToString();
            }
            return result;
        }

        /// <summary>
        /// Returns the data behind value name, returning default data if not exist
        /// </summary>
        /// <param name="valueName"></param>
        /// <param name="defaultData"></param>
        /// <returns></returns>
        public int GetData(string valueName, int defaultData)
        {
            int result = defaultData;
            valueName = valueName.Trim();
            if (this.HasValue(valueName))
            {
                object value = _key.GetValue(valueName, defaultData);
                // Convert.ToInt32 parses string values and narrows numeric ones: a non-numeric
                // string throws FormatException, and a stored QWORD above Int32.MaxValue, e.g.
                // 5000000000, throws OverflowException.
                result = Convert.ToInt32(value);
            }
            return result;
        }

        /// <summary>
        /// Returns the data behind value name, returning default data if not exist
        /// </summary>
        /// <param name="valueName"></param>
        /// <param name="defaultData"></param>
        /// <returns></returns>
        public long GetData(string valueName, long defaultData)
        {
            long result = defaultData;
            valueName = valueName.Trim();
            if (this.HasValue(valueName))
            {
                object value = _key.GetValue(valueName, defaultData);
                // Same conversion as the int overload, but to Int64, so QWORD values fit.
                result = Convert.ToInt64(value);
            }
            return result;
        }

        /// <summary>
        /// Returns whether the given data equals to the data behind value name 
        /// </summary>
        /// <param name="valueName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsDataMatched(string valueName, string data)
        {
            valueName = valueName.Trim();
            data = data.Trim();
            // A null data throws on Trim. The fallback is STR_HASH when the trimmed data is blank
            // and STR_EMPTY otherwise, and the comparison is against the stored value's text form,
            // so a DWORD 7 matches "7".
            string defaultData = data == "" ? Classes.Constants.STR_HASH : Classes.Constants.STR_EMPTY;
            return data == this.GetData(valueName, defaultData);
        }

        /// <summary>
        /// Returns whether the given data equals to the data behind value name 
        /// </summary>
        /// <param name="valueName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsDataMatched(string valueName, long data)
        {
            valueName = valueName.Trim();
            // The fallback always differs from data, so a missing value never matches: data 5 uses
            // fallback 0, and data 0 uses fallback 1.
            long defaultData = data != 0 ? 0 : 1;
            // Stored text such as "5" also matches data 5, because GetData converts it with
            // Convert.ToInt64.
            return data == this.GetData(valueName, defaultData);
        }
    }
}
