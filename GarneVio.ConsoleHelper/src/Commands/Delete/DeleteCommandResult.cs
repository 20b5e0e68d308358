/*
 * Wraps a delete run as a command result that succeeds only when the base result does and the list
 * of undeleted items is empty; the list is stored by reference, not copied.
 */
using System;
using System.Collections.Generic;
using GarneVio.ConsoleHelper.Base;

namespace GarneVio.ConsoleHelper.Commands.Delete
{
    public class DeleteCommandResult : CommandResult
    {
        private List<string> notDeletedItems;

        public DeleteCommandResult(Exception e, List<string> notDeletedItems) : base(e)
        {
            this.notDeletedItems = notDeletedItems;
        }

        public override bool IsSuccessful()
        {
            return (base.IsSuccessful() && notDeletedItems.Count == 0);
        }

        protected override string SuccessulMessage
        {
            get
            {
                return DeleteConstants.SuccessfulDeleteCommandResult;
            }
        }
    }
}
