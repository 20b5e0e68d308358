/*
 * Read-only set of parameters for one find operation: the search text, direction, start position,
 * match mode and options. The shorter constructors chain to the full one, so a bare text searches
 * forward from position 0 with FullMatch and options set to 0.
 */
namespace GarneVio.Client.Shared.Text
{
  /// <summary>
  /// Used as the parameter to indicate that additional parameter values should be used in the Finding operation.
  /// </summary>
  public class SearchArgs
  {
    /// <summary>
    /// The Scope property contains the additional parameter value indicating the direction of the find operation.
    /// </summary>
    public readonly SearchScope Scope;

    /// <summary>
    /// The Match property contains the additional parameter value indicating how the find operation should compare the search text against the current data.
    /// </summary>
    public readonly SearchExpression Match;

    /// <summary>
    /// The Options can contain a set of values, including the Scope and Match parameter values.
    /// </summary>
    public readonly SearchOptions Options;

    /// <summary>
    /// Text to search.
    /// </summary>
    public readonly string Text;

    /// <summary>
    /// Position in the text where the Text should be searched from.
    /// </summary>
    public readonly int Position;

    /// <summary>
    /// Constructor of the class, called when searching forward.
    /// </summary>
    public SearchArgs(string text)
      : this(text, SearchScope.Forward, 0)
    {
    }

    /// <summary>
    /// Constructor of the class.
    /// </summary>
    /// <param name="text">Text to search.</param>
    /// <param name="scope">Direction of the search.</param>
    /// <param name="position">Position to search from.</param>
    public SearchArgs(string text, SearchScope scope, int position)
      : this(text, scope, position, SearchExpression.FullMatch, 0)
    {
    }

    /// <summary>
    /// Constructor of the class.
    /// </summary>
    /// <param name="text">Text to search.</param>
    /// <param name="scope">Direction of the search.</param>
    /// <param name="position">Position to search from.</param>
    /// <param name="match">Search option, directs the search for full match or in the case-insensetive mode.</param>
    /// <param name="options">Limits the search in the text between char1 and char2.</param>
    public SearchArgs(string text, SearchScope scope, int position, SearchExpression match, SearchOptions options)
    {
      // The fields are readonly and set only here; neither the text nor the position is checked,
      // so null text or any position is accepted.
      Text = text;
      Scope = scope;
      Position = position;
      Match = match;
      Options = options;
    }
  }
}
