/*
 * Declares the public options of the self-extractor: dialog buttons, message and string slots, the
 * rule for files that already exist, and change notification. INotifyChanges raises Changed
 * through an internal delegate whose signature matches the public
 * ConfigurationChangedEventsHandler.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Zip.Sfx
{
	/// <summary>
	/// Ok is 0 and Refuse is 12. Values follow declaration order, so inserting a member renumbers
	/// every later one.
	/// </summary>
	[ComVisible(false)]
	public enum Buttons
	{
		[ComVisible(false)]
		Ok,
		[ComVisible(false)]
		Cancel,
		[ComVisible(false)]
		Abort,
		[ComVisible(false)]
		Skip,
		[ComVisible(false)]
		AlwaysSkip,
		[ComVisible(false)]
		Yes,
		[ComVisible(false)]
		No,
		[ComVisible(false)]
		OverwriteAll,
		[ComVisible(false)]
		OverwriteNone,
		[ComVisible(false)]
		Continue,
		[ComVisible(false)]
		Exit,
		[ComVisible(false)]
		Agree,
		[ComVisible(false)]
		Refuse,
		[ComVisible(false)]
		Close
	}

	internal delegate void ChangedEventHandler(object sender, EventArgs e);

	[ComVisible(false)]
	public delegate void ConfigurationChangedEventsHandler(object sender, EventArgs e);

	[ComVisible(false)]
	public enum DialogMessages
	{
		[ComVisible(false)]
		Success,
		[ComVisible(false)]
		Error,
		[ComVisible(false)]
		ErrorCreatingFolder,
		[ComVisible(false)]
		Introduction,
		[ComVisible(false)]
		License,
		[ComVisible(false)]
		DestinationFolder,
		[ComVisible(false)]
		Password,
		[ComVisible(false)]
		InsertLastDisk,
		[ComVisible(false)]
		InsertDisk,
		[ComVisible(false)]
		AbortUnzip,
		[ComVisible(false)]
		CreateFolder,
		[ComVisible(false)]
		Overwrite,
		[ComVisible(false)]
		Progress
	}

	/// <summary>
	/// Three text slots, kept apart from the thirteen DialogMessages entries.
	/// </summary>
	[ComVisible(false)]
	public enum DialogStrings
	{
		[ComVisible(false)]
		ProgressBar,
		[ComVisible(false)]
		Title,
		[ComVisible(false)]
		CurrentFolder
	}

	/// <summary>
	/// Prompt is 0, so a field left at its default value holds Prompt.
	/// </summary>
	[ComVisible(false)]
	public enum ExistingFileBehavior
	{
		[ComVisible(false)]
		Prompt,
		[ComVisible(false)]
		SkipAlways,
		[ComVisible(false)]
		OverwriteAlways,
		[ComVisible(false)]
		OverwriteOlderOnly
	}

	internal interface INotifyChanges
	{
		[method: ComVisible(false)]
		event ChangedEventHandler Changed;
	}
}
