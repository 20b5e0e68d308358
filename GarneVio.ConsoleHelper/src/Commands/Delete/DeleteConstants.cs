/*
 * Holds the delete parameter key, command name and success message as constants; the private
 * constructor prevents instances.
 */
namespace GarneVio.ConsoleHelper.Commands.Delete
{
    public class DeleteConstants
    {
        public const string ResourcesParameter = "ResourcesParameter";

        public const string SuccessfulDeleteCommandResult = "Delete completed successfully";
        public const string CommandName = "Delete";

        private DeleteConstants() { }
    }
}
