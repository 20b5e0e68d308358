/*
 * Keeps the list of resources to delete under one parameter key and validates it. An empty list
 * throws SourcesNotSpecifiedException. Otherwise the foreach casts each item to IVerifier and
 * validates it in turn, so the first failing item stops validation.
 */
using System.Collections;
using GarneVio.ConsoleHelper.Base;
using GarneVio.ConsoleHelper.Exceptions;

namespace GarneVio.ConsoleHelper.Commands.Delete
{
    public class DeleteParameters : CommandParameters, IVerifier
    {
        public DeleteParameters(ArrayList items)
        {
            this[DeleteConstants.ResourcesParameter] = items;
        }

        public ArrayList Resources
        {
            get
            {
                return (this[DeleteConstants.ResourcesParameter] as ArrayList);
            }
        }

        public void Validate()
        {
            if (Resources.Count == 0)
            {
                throw new SourcesNotSpecifiedException("Delete");
            }

            foreach (IVerifier item in Resources)
            {
                item.Validate();
            }
        }
    }
}
