/*
 * Holds the name and payload of the current navigation state, shared through Controller.State.
 */
namespace GarneVio.Client.Forms.Facade {
    public class ViewState
    {
		public string Name { get; set; }

		public object Data { get; set; }
    }
}
