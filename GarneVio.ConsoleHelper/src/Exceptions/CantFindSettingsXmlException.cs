/*
 * Signals that a settings XML file could not be found, keeping its name for whoever catches the
 * CommandException.
 */
using GarneVio.ConsoleHelper.Base;
using GarneVio.Client.Shared;

namespace GarneVio.ConsoleHelper.Exceptions
{
	public class CantFindSettingsXmlException : CommandException
	{
		public string FileName { get; private set; }

		public CantFindSettingsXmlException(string fileName)
		{
			FileName = fileName;
		}
	}
}
