/*
 * Exposes one lazily created, process-wide Computers collection through a static property; the
 * class cannot be instantiated.
 */
namespace GarneVio.Business.ResourceModel
{

    public class ServerResources
    {
        private static Computers computers;

        private ServerResources()
        {
        }

        public static Computers Computers
        {
            get { return computers ?? (computers = new Computers()); }
        }
    }
}
