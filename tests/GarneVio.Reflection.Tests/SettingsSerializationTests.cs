/*
 * Checks that the reflection-based settings storage round-trips values through an XML file and
 * through the current user's registry, and that members marked with a SecurityKey are not stored
 * as plain text. The two XML classes name the same file under different element paths. The test
 * writes both and then reads the first back, checking its values survived the second write.
 */
using System.Collections.Generic;
using System.IO;
using GarneVio.Reflection.Serialization;
using GarneVio.Reflection.Serialization.Specific;
using GarneVio.Reflection.Settings;
using Microsoft.Win32;
using Xunit;

namespace GarneVio.Reflection.Tests
{
    /// <summary>
    /// XmlTestSettings and XmlOtherSettings both name Test.xml but use different paths, which lets
    /// the test check that they live side by side in one file.
    /// </summary>
    [XmlClassStorage("Test.xml", "GarneVio/Settings")]
    public class XmlTestSettings
    {
        public string Server;
        public int Port;
        [MemberStorage(SecurityKey = "k3y")] public string Password;
        /// <summary>
        /// Each list entry is stored as a Folder element typed System.String.
        /// </summary>
        [ElementStorage("Folder", "System.String")] public List<string> Folders = new List<string>();
    }

    [XmlClassStorage("Test.xml", "GarneVio/Other")]
    public class XmlOtherSettings
    {
        public string Name;
    }

    [RegistryStorage("ReflectionTests", @"Software\GarneVioTests", RootRegistryKey.CurrentUser)]
    public class RegistryTestSettings : BaseSettings
    {
        public string UserName;
        public bool Active;
        [MemberStorage(SecurityKey = "k3y")] public string Password;
        public RegistryTestSettings() : base(nameof(RegistryTestSettings)) { }
        public void DoSave() => Save();
        public void DoLoad() => Load();
    }

    public class SettingsSerializationTests
    {
        [Fact]
        public void XmlSerializerWritesAndReadsBack()
        {
            // The random subfolder is not created here, so the test relies on WriteObject to
            // create it.
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Test.xml");
            var saved = new XmlTestSettings { Server = "http://127.0.0.1", Port = 8080, Password = "secret", Folders = { @"C:\Data", @"D:\Docs" } };
            XmlSerializer.WriteObject(saved, file);
            Assert.DoesNotContain("secret", File.ReadAllText(file));
            // This second write into the same file must not disturb the GarneVio/Settings data
            // that is read back below.
            XmlSerializer.WriteObject(new XmlOtherSettings { Name = "other" }, file);

            var read = new XmlTestSettings();
            XmlSerializer.ReadObject(read, file);
            Assert.Equal("http://127.0.0.1", read.Server);
            Assert.Equal(8080, read.Port);
            Assert.Equal("secret", read.Password);
            Assert.Equal(saved.Folders, read.Folders);
        }

        [Fact]
        public void RegistrySettingsSaveAndLoadWithSecurityKey()
        {
            // Clears any leftover key first. false makes a missing key no error.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\GarneVioTests", false);
            new RegistryTestSettings { UserName = "john", Active = true, Password = "secret" }.DoSave();
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\GarneVioTests\ReflectionTests"))
                Assert.NotEqual("secret", key.GetValue("Password"));

            var read = new RegistryTestSettings();
            read.DoLoad();
            // The key is deleted before the asserts, so a failing assert does not leave it behind.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\GarneVioTests", false);
            Assert.Equal("john", read.UserName);
            Assert.True(read.Active);
            Assert.Equal("secret", read.Password);
        }
    }
}
