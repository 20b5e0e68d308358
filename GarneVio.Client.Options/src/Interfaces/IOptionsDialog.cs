/*
 * Defines what the controller needs from a dialog form: a list of views keyed by path, batched
 * updates, observer notifications, and a modal show whose true result means the changes are kept.
 */
using GarneVio.Interfaces;
using GarneVio.Client.Shared.Generic;

namespace GarneVio.Client.Options.Interfaces
{
    public interface IOptionsDialog : ILockingUpdate, ISubject
    {
        string ActiveView { get; }

        void ClearViews();

        void MergeView(string path);

        void UnmergeView(string path);

        void ActivateView(string path);

        void SortViews();

        bool ShowDialog();
    }
}
