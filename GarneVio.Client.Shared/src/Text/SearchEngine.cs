/*
 * Defines how a search matches its target: the kind of match, optional behaviour bits, and
 * direction. Each SearchOptions value is a distinct power of two, so values can be combined with
 * bitwise OR. The enum has no Flags attribute, so a combined value such as CaseSensitive with
 * WholeWord prints as 3, not as the member names.
 */
namespace GarneVio.Client.Shared.Text
{
    /// <summary>
    /// Uses to specify an expression which matches a target data.
    /// </summary>
    public enum SearchExpression
    {
        /// <summary>
        /// The complete match.
        /// </summary>
        FullMatch,

        /// <summary>
        /// The partial match with the target’s beginning.
        /// </summary>
        StartsWith,

        /// <summary>
        /// The partial match with the target.
        /// </summary>
        Contains,

        /// <summary>
        /// The partial match with the target’s finale.
        /// </summary>
        EndsWith
    }

    /// <summary>
    /// Defines additional options of the search and how it should be done.
    /// </summary>
    public enum SearchOptions : short
    {
        /// <summary>
        /// The case is significant.
        /// </summary>
        CaseSensitive = 1,

        /// <summary>
        /// The match must be on a word bound.
        /// </summary>
        WholeWord = 2,

        /// <summary>
        /// Takes the next free bit, so it combines with the other two options.
        /// </summary>
        EntireScope = 4
    }

    /// <summary>
    /// Uses to specify a direction of search process.
    /// </summary>
    public enum SearchScope
    {
        /// <summary>
        /// From a start to finish.
        /// </summary>
        Forward,

        /// <summary>
        /// From a finish to start.
        /// </summary>
        Backward
    }
}
