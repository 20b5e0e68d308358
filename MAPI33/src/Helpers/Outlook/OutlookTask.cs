/*
 * Adds task status, ownership and delegation enums to the common Outlook item, and keeps Status
 * and PercentComplete consistent. When one of them changes, AdjustValues writes the linked value
 * into props under prefix plus the property name, stored as an int.
 */
using System;

namespace MAPI33.Helpers.Outlook
{
	[Serializable()]
	public sealed partial class OutlookTask : Outlook.OutlookCommon
	{
		#region Other Things :)
		public enum TaskStatus
		{
			NotStarted		= 0,

			InProgress		= 1,

			Complete		= 2,

			Waiting			= 3,

			Deferred		= 4

		}

		public enum TaskOwnership
		{
			NewTask			= 0,

			DelegatedTask	= 1,

			OwnTask			= 2
		}
		
		public enum TaskDelegationState
		{
			NotDelegated		= 0,

			DelegationUnknown	= 1,

			DelegationAccepted	= 2,

			DelegationDeclined	= 3
		}
		#endregion

		#region Other Properties
		public bool IsComplete
		{
			get
			{
				return ((this.Status == TaskStatus.Complete) ? true : false);
			}
		}
		#endregion

		#region AdjustValues Override
		protected sealed override void AdjustValues(string name,object value)
		{
			if(name.Equals("Status"))
			{
				TaskStatus change=(TaskStatus)value;
				// Complete forces 100 percent; any other status resets DateCompleted to
				// DateTime.MinValue, and NotStarted also forces 0 percent.
				if(change==TaskStatus.Complete)
					props[prefix+"PercentComplete"]=(int)100;
				else
				{
					if(change==TaskStatus.NotStarted)
						props[prefix+"PercentComplete"]=(int)0;
					props[prefix+"DateCompleted"]=DateTime.MinValue;
				}
				return;
			}
			if(name.Equals("PercentComplete"))
			{
				int change=(int)value;
				// Values outside 0 to 100 throw ArgumentOutOfRangeException. 0 means NotStarted
				// and 100 means Complete; for example, 50 on a Complete or NotStarted task sets
				// InProgress, while Waiting or Deferred are kept.
				if(change>=0 && change<=100) 
				{
					if(change==0)
						props[prefix+"Status"]=(int)TaskStatus.NotStarted;
					else if(change==100)
						props[prefix+"Status"]=(int)TaskStatus.Complete;
					else if(this.Status==TaskStatus.Complete || this.Status==TaskStatus.NotStarted)
						props[prefix+"Status"]=(int)TaskStatus.InProgress;

					return;
				} 
				else 
					throw new ArgumentOutOfRangeException();
			}
		}
		#endregion

	}
}
