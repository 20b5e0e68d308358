/*
 * Hashtable of named values handed to commands; subclasses expose typed properties over its keys.
 */
namespace GarneVio.ConsoleHelper.Base
{
    public class CommandParameters : System.Collections.Hashtable
    {
    }
}
