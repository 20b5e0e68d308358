/*
 * A label that shows the result of a SQL Server connection test. Setting MessageType stores the
 * value and then sets the background colour and the localized text together.
 */
using System.Drawing;
using System.Windows.Forms;
using GarneVio.Resources;

namespace GarneVio.Client.Facade.Options
{
    public enum SqlVerifiedConnectionMessageTypeEnum { Successful, Failed }

    /// <summary>Tells whether the test connection to the SQL Server succeeded, in green or red.</summary>
    public class SqlVerifiedConnectionMessage : Label
    {
        private SqlVerifiedConnectionMessageTypeEnum messageType;

        public SqlVerifiedConnectionMessageTypeEnum MessageType
        {
            get { return messageType; }
            set
            {
                messageType = value;
                // Only Successful gives green; Failed, or any other value, gets the red background
                // and the failure text.
                bool ok = value == SqlVerifiedConnectionMessageTypeEnum.Successful;
                BackColor = ok ? Color.FromArgb(192, 255, 192) : Color.FromArgb(255, 192, 192);
                Text = ResourceStrings.GetString(ok ? "CONNECTION_SUCCESSFUL" : "CONNECTION_FAILED");
            }
        }
    }
}
