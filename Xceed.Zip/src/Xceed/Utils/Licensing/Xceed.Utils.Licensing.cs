/*
 * Internal enums naming license-notification and trial-notice states; every member carries
 * ComVisible(false), so COM export leaves it out.
 */
using System.Runtime.InteropServices;

namespace Xceed.Utils.Licensing
{
	internal enum LicenseNotification
	{
		[ComVisible(false)]
		NoNotification,
		[ComVisible(false)]
		TrialWelcome,
		[ComVisible(false)]
		FirstTrial,
		[ComVisible(false)]
		Trial,
		[ComVisible(false)]
		TrialExpired,
		[ComVisible(false)]
		RegisteredOlderVersion,
		[ComVisible(false)]
		FeatureRequireUpgrade
	}

	internal enum TrialNotice
	{
		[ComVisible(false)]
		Welcome,
		[ComVisible(false)]
		FirstTrial,
		[ComVisible(false)]
		Trial
	}

	/// <summary>
	/// Same members in the same order as LicenseNotification, so a cast between the two keeps the
	/// meaning: value 4 is TrialExpired in both.
	/// </summary>
	internal enum LicenseNotificationKind
	{
		[ComVisible(false)]
		NoNotification,
		[ComVisible(false)]
		TrialWelcome,
		[ComVisible(false)]
		FirstTrial,
		[ComVisible(false)]
		Trial,
		[ComVisible(false)]
		TrialExpired,
		[ComVisible(false)]
		RegisteredOlderVersion,
		[ComVisible(false)]
		FeatureRequireUpgrade
	}

	internal enum TrialNoticeKind
	{
		[ComVisible(false)]
		Welcome,
		[ComVisible(false)]
		FirstTrial,
		[ComVisible(false)]
		Trial
	}
}
