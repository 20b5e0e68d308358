/*
 * For a SQL Server database: the name the database is restored under, by default its own.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GarneVio.Business.RestoreTask;
using GarneVio.Client.Wpf.Resotre;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Resources;

namespace GarneVio.Client.Facade.Wpf.Resotre.RestoreControls
{
    public partial class RestoreSqlControl : BaseControl, IRestoreTaskVisitor
    {
        public RestoreSqlControl()
        {
            InitializeComponent();
            // Localize runs after InitializeComponent because the label it sets is only created
            // there.
            Localize();
        }

        public override void Localize()
        {
            LblDatabaseName.Content = ResourceStrings.GetString("DIALOG_NEW_DATABASENAME");
        }

        public void SetDialogMode(RestoreDialogMode mode, IList<FileVersion> versions, TreeNode treeNodeSelected)
        {
            // Only Database mode fills the box, copying the text of the picked tree node; in any
            // other mode, or with no node, the box keeps what it had.
            if (mode == RestoreDialogMode.Database && treeNodeSelected != null) TbDatabaseName.Text = treeNodeSelected.Text;
        }

        public void Visit(RestoreTask restoreTask, RestoreDialogMode mode)
        {
            // An empty box leaves NewDatabaseName as the task already had it, so clearing the name
            // never sets an empty one.
            if (mode == RestoreDialogMode.Database && !string.IsNullOrEmpty(TbDatabaseName.Text)) restoreTask.NewDatabaseName = TbDatabaseName.Text;
        }
    }
}
