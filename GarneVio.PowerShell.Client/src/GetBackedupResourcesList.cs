/*
 * Defines a PSCmdlet for listing backed-up resources, with two parameter sets that choose the
 * listing depth: one takes an explicit Depth, the other a Recursive switch. ProcessRecord turns
 * the chosen set into a value in the Depth property, then writes true. Any exception is reported
 * as a non-terminating error, followed by false. Path and FullFormat belong to both sets.
 */
using System;
using System.Management.Automation;
using GarneVio.PowerShell.Communication.Client;
using GarneVio.DomainObjects.Resources;


namespace GarneVio.PowerShell.Client
{
    [OutputType(typeof(bool))]
    public class GetBackedupResourcesList : PSCmdlet
    {
        private const string RecursiveSpecifiedParamSetName = "RecursiveSpecifiedParamSet";

        /// <summary>
        /// Depth is mandatory only in this set, and ValidateRange limits it to 0 through
        /// Int32.MaxValue.
        /// </summary>
        private const string DepthSpecifiedParamSetName = "DepthSpecifiedParamSet";

        /// <summary>
        /// Gets or sets the path
        /// </summary>
        [Parameter(ParameterSetName = DepthSpecifiedParamSetName), Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true), Parameter(ParameterSetName = RecursiveSpecifiedParamSetName), ValidateNotNullOrEmpty]
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the recursive directive
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true, ParameterSetName = RecursiveSpecifiedParamSetName)]
        public SwitchParameter Recursive { get; set; }

        /// <summary>
        /// Gets or sets the list depth level
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true, ParameterSetName = DepthSpecifiedParamSetName), ValidateRange(0, Int32.MaxValue)]
        public int Depth { get; set; }

        /// <summary>
        /// If specified returns full resources properties
        /// </summary>
        [Parameter(ParameterSetName = DepthSpecifiedParamSetName), Parameter(ParameterSetName = RecursiveSpecifiedParamSetName), Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true)]
        public SwitchParameter FullFormat { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                switch (this.ParameterSetName)
                {
                    // Depth already holds the bound, range-checked value, so nothing needs
                    // adjusting.
                    case DepthSpecifiedParamSetName:
                        break;
                    case RecursiveSpecifiedParamSetName:
                        // Maps the switch onto Depth: with -Recursive it becomes Int32.MaxValue,
                        // the largest value the range allows; without it, 0. In either set, Depth
                        // holds a value once this switch statement ends.
                        Depth = (Recursive.IsPresent) ? Int32.MaxValue : 0;
                        break;
                    default:
                        // Reached only if PowerShell resolved a set not named here; the catch
                        // below turns it into an error record and a false result rather than a
                        // terminating error.
                        throw new ArgumentException("Invalid ParameterSet name - " + ParameterSetName);
                };

                WriteObject(true);
            }
            catch (Exception e)
            {
                // The cmdlet instance itself is attached as the error's target object.
                WriteError(new ErrorRecord(e, "GetBackedupResourcesListError", ErrorCategory.NotSpecified, this));
                WriteObject(false);
            }
        }
    }
}
