/*
 * Contract for option views that can apply or undo pending changes.
 */
using GarneVio.Client.Forms.Facade;

namespace GarneVio.Client.Forms.Interfaces {
    public interface IOptionView
    {
		void ApplyChanges();
		void UndoChanges();
    }
}
