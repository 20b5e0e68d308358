/*
 * Views whose content is WPF: the control sits in an ElementHost inside pnlMain and gets the
 * view's calls (IView, IViewIdle) when it takes them.
 */
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using GarneVio.Client.Facade.Wpf.Views.Main;
using GarneVio.Client.Forms.Interfaces;

namespace GarneVio.Client.Views.Main
{
    public class WpfViewHost<T> : UserControl, IView, IViewIdle where T : System.Windows.UIElement, new()
    {
        private readonly Panel pnlMain = new Panel { Name = "pnlMain", Dock = DockStyle.Fill };

        public WpfViewHost()
        {
            Content = new T();
            pnlMain.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = Content });
            Controls.Add(pnlMain);
        }

        public T Content { get; private set; }

        private IView View { get { return Content as IView; } }

        bool IView.CanActivate(bool onActivation) { return View == null || View.CanActivate(onActivation); }
        void IView.BeforeActivate() { if (View != null) View.BeforeActivate(); }
        void IView.Activated() { if (View != null) View.Activated(); }
        bool IView.CanDeactivate(bool onDeactivation) { return View == null || View.CanDeactivate(onDeactivation); }
        void IView.Deactivated() { if (View != null) View.Deactivated(); }
        void IViewIdle.DoIdle() { if (Content is IViewIdle) ((IViewIdle)Content).DoIdle(); }
    }

    /// <summary>The "local" view: the backup tasks.</summary>
    public class ScheduleTasksView : WpfViewHost<ScheduleTasksControl>
    {
    }

    /// <summary>The "help" view.</summary>
    public class HelpView : WpfViewHost<HelpControl>
    {
    }
}
