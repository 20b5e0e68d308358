/*
 * The base of the options pages that the options dialog (GarneVio.Client.Options) docks: each page
 * writes its changes straight into the settings and reports them through OnOptionsChanged.
 */
using System;
using System.Windows.Forms;
using GarneVio.Client.Options;
using GarneVio.Client.Options.Interfaces;

namespace GarneVio.Client.Facade.Options
{
    public class BaseOptionsForm : ScaledForm, IOptionsView
    {
        /// <summary>Raised on every change the user makes on the page.</summary>
        public event EventHandler OptionsChanged;

        protected virtual void OnOptionsChanged()
        {
            if (OptionsChanged != null) OptionsChanged(this, EventArgs.Empty);
        }

        protected void ScaleControls()
        {
            MakeScale();
        }

        public virtual void UpdateState(OptionsViewState state)
        {
        }

        public virtual void Reflect(bool read, object data)
        {
        }
    }
}
