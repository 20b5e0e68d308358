/*
 * Lists check box states; numbering skips 3 and resumes at Unproc_Unchecked = 4.
 */
namespace GarneVio.Client.Shared.Common
{
    public enum CheckBoxStates
    {
        /// <summary>
        /// Unknown is zero, so an unset or default value reads as Unknown.
        /// </summary>
        Unknown,
        Unchecked,
        Checked,
        Unproc_Unchecked = 4,
        /// <summary>
        /// Later members count up from 4, so this is 5 and TriStateChecked is 18; casting 3 gives a
        /// value that no member names.
        /// </summary>
        Unproc_Checked,
        Indeterminate,
        Implicit_Checked,
        AccessDenied,
        ChildrenChecked,
        ChildrenUnchecked,
        DiscretionaryChecked,
        SelectedDirty,
        UnselectedDirty,
        Unav,
        PartialOff,
        PartialOnPending,
        PartialOffPending,
        TriStateChecked
    }
}
