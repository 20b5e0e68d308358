/*
 * Shows four radio buttons in one group box and maps the checked one to and from an
 * OverwriteStatus through the Rule property. The constructor creates the controls and then
 * replaces their designer text with localized strings. SetAlwaysOverwriteView locks the choice so
 * that Rule always reads Overwrite afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarneVio.Business.Common;
using GarneVio.Resources;

namespace GarneVio.Client.Common.Controls
{
    public class OverwriteRuleControl : UserControl
    {
        #region Fields

        private IContainer components;
        private GroupBox grpOverwriteRule;
        private RadioButton rbSkip;
        private RadioButton rbRename;
        private RadioButton rbAsk;
        private RadioButton rbOverwrite;

        #endregion

        #region Constructor

        public OverwriteRuleControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it writes to the controls created there,
            // which would still be null before it.
            Localize();
        }
        #endregion

        #region Protected Members

        private void Localize()
        {
            grpOverwriteRule.Text = ResourceStrings.GetString("EXISTFILEACTION");
            rbSkip.Text = ResourceStrings.GetString("SKIP");
            rbRename.Text = ResourceStrings.GetString("RENAME");
            rbOverwrite.Text = ResourceStrings.GetString("OVERWRITE");
            rbAsk.Text = ResourceStrings.GetString("ASKFORACTION");
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only the base
            // disposal runs.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Public Members

        public void SetAlwaysOverwriteView()
        {
            rbOverwrite.Checked = true;
            // The other buttons stay visible but disabled, so the locked choice is still shown;
            // nothing in this class enables them again.
            rbSkip.Enabled = false;
            rbRename.Enabled = false;
            rbAsk.Enabled = false;
        }

        public OverwriteStatus Rule
        {
            get
            {
                // The buttons share one group box, so at most one is checked. The designer starts
                // with Ask checked, so the throw is reached only if every button has been
                // unchecked.
                if (rbSkip.Checked)
                {
                    return OverwriteStatus.Skip;
                }
                else if (rbRename.Checked)
                {
                    return OverwriteStatus.Rename;
                }
                else if (rbOverwrite.Checked)
                {
                    return OverwriteStatus.Overwrite;
                }
                else if (rbAsk.Checked)
                {
                    return OverwriteStatus.Ask;
                }
                else
                {
                    throw new Exception("Duplicate Files not specified");
                }
            }
            set
            {
                // Checking one button clears the others in the same group, so each case sets only
                // its own button.
                switch (value)
                {
                    case OverwriteStatus.Skip:
                        rbSkip.Checked = true;
                        break;
                    case OverwriteStatus.Rename:
                        rbRename.Checked = true;
                        break;
                    case OverwriteStatus.Overwrite:
                        rbOverwrite.Checked = true;
                        break;
                    case OverwriteStatus.Ask:
                        rbAsk.Checked = true;
                        break;
                    default:
                        // Reached by any value outside the four named members, such as an integer
                        // cast to OverwriteStatus.
                        throw new Exception("Wrong Rule value");
                }
            }
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.grpOverwriteRule = new GroupBox();
            this.rbSkip = new RadioButton();
            this.rbRename = new RadioButton();
            this.rbAsk = new RadioButton();
            this.rbOverwrite = new RadioButton();
            this.grpOverwriteRule.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpOverwriteRule
            // 
            this.grpOverwriteRule.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.grpOverwriteRule.Controls.Add(this.rbSkip);
            this.grpOverwriteRule.Controls.Add(this.rbRename);
            this.grpOverwriteRule.Controls.Add(this.rbAsk);
            this.grpOverwriteRule.Controls.Add(this.rbOverwrite);
            this.grpOverwriteRule.Location = new Point(2, 0);
            this.grpOverwriteRule.Name = "grpOverwriteRule";
            this.grpOverwriteRule.Size = new Size(129, 121);
            this.grpOverwriteRule.TabIndex = 19;
            this.grpOverwriteRule.TabStop = false;
            this.grpOverwriteRule.Text = "Duplicate Files";
            // 
            // rbSkip
            // 
            this.rbSkip.AutoSize = true;
            this.rbSkip.Location = new Point(14, 69);
            this.rbSkip.Name = "rbSkip";
            this.rbSkip.Size = new Size(46, 17);
            this.rbSkip.TabIndex = 4;
            this.rbSkip.Text = "Skip";
            this.rbSkip.UseVisualStyleBackColor = true;
            // 
            // rbRename
            // 
            this.rbRename.AutoSize = true;
            this.rbRename.Location = new Point(14, 46);
            this.rbRename.Name = "rbRename";
            this.rbRename.Size = new Size(85, 17);
            this.rbRename.TabIndex = 3;
            this.rbRename.Text = "Auto rename";
            this.rbRename.UseVisualStyleBackColor = true;
            // 
            // rbAsk
            // 
            this.rbAsk.AutoSize = true;
            this.rbAsk.Checked = true;
            this.rbAsk.Location = new Point(14, 92);
            this.rbAsk.Name = "rbAsk";
            this.rbAsk.Size = new Size(60, 17);
            this.rbAsk.TabIndex = 2;
            this.rbAsk.TabStop = true;
            this.rbAsk.Text = "Ask me";
            this.rbAsk.UseVisualStyleBackColor = true;
            // 
            // rbOverwrite
            // 
            this.rbOverwrite.AutoSize = true;
            this.rbOverwrite.Location = new Point(14, 23);
            this.rbOverwrite.Name = "rbOverwrite";
            this.rbOverwrite.Size = new Size(70, 17);
            this.rbOverwrite.TabIndex = 1;
            this.rbOverwrite.Text = "Overwrite";
            this.rbOverwrite.UseVisualStyleBackColor = true;
            // 
            // OverwriteRuleControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.grpOverwriteRule);
            this.Name = "OverwriteRuleControl";
            this.Size = new Size(135, 124);
            this.grpOverwriteRule.ResumeLayout(false);
            this.grpOverwriteRule.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
