/*
 * Contract to put a value into a WinForms control and read it back as a type.
 */
using System.Windows.Forms;

namespace GarneVio.Reflection.Convertion
{
    public interface IPopulator
    {
        void Populate(Control control, object value);
        object Retreave(Control control, System.Type type);
    }
}
