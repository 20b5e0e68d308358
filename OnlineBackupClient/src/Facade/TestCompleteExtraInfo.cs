/*
 * The debug window of "/debugWindow": the service's test data, as XML, kept up to date.
 */
using System.Windows.Forms;

namespace GarneVio.Client.Facade
{
    public class TestCompleteExtraInfo : Form
    {
        private readonly TextBox tbData = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };

        public TestCompleteExtraInfo()
        {
            Text = "TestComplete";
            ClientSize = new System.Drawing.Size(500, 400);
            Controls.Add(tbData);
            Shown += (s, e) => RefreshData();
            // The update is posted to the form's UI thread with BeginInvoke. Before the handle
            // exists that call would throw, so such updates are dropped, and the Shown handler
            // does the first load.
            ApplicationManager.Proxy.Callbacks.TestCompleteDataUpdated += data => { if (IsHandleCreated) BeginInvoke((MethodInvoker)RefreshData); };
        }

        private void RefreshData()
        {
            tbData.Text = ApplicationManager.Proxy.RemoteService.GetTestCompleteDataAsXml();
        }
    }
}
