namespace GarneVio.Client.Explorer.Enums
{
	/// <summary>The shell folder the explorer tree starts from; values are the shell's CSIDL numbers.</summary>
	public enum StartupFolder
	{
		DesktopDirectory = 0x0000,
		MyComputer = 0x0011
	}
}
