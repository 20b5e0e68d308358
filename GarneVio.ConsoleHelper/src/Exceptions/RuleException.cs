/*
 * Command error that carries a rule's text, which its handler prints verbatim after "Error: ".
 */
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Exceptions
{
    public class RuleException : CommandException
    {
        public string RuleText { get; private set; }

        public RuleException(string ruleText)
        {
            RuleText = ruleText;
        }
    }
}
