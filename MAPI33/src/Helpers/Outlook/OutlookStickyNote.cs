using System;

namespace MAPI33.Helpers.Outlook
{
	[Serializable()]
	public sealed partial class OutlookStickyNote : Outlook.OutlookCommon
	{
		#region Other Things :)
		public enum StickyNoteColors
		{
			Blue		= 0,

			Green		= 1,

			Pink		= 2,

			Yellow		= 3,

			White		= 4
		}
		#endregion

		#region Other Stuff
		/// <summary>
		/// Reads the input message and configures our object
		/// </summary>
		internal sealed override void FromIMessage(IMessage message)
		{
			MapiTypes.Value pTag=null;
		
			base.FromIMessage(message);

			// Reset Tag to null, we need it for the following operations
			pTag=null;

			// Grab Subject
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message , Tags.PR_SUBJECT_A , out pTag)==(uint)Result.S_OK && pTag!=null && ((uint)Property.IfError(pTag)==(uint)Result.S_OK))
                Subject=pTag.ToString();

			// Reset Tag to null, we need it for the following operations
			pTag=null;

			// Grab the sticky color
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message , NamedProps.Outlook.StickyNote.Color , out pTag)==(uint)Result.S_OK && pTag!=null && ((uint)Property.IfError(pTag)==(uint)Result.S_OK)) 
				this.Color=(StickyNoteColors)((MapiTypes.MapiInt32)pTag).Value;

			// Reset Tag to null, we need it for the following operations
			pTag=null;

			// Get Top
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message , NamedProps.Outlook.StickyNote.Top , out pTag)==(uint)Result.S_OK && pTag!=null && ((uint)Property.IfError(pTag)==(uint)Result.S_OK)) 
				Top=((MapiTypes.MapiInt32)pTag).Value;

			// Reset Tag to null, we need it for the following operations
			pTag=null;

			// Get Left
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message , NamedProps.Outlook.StickyNote.Left , out pTag)==(uint)Result.S_OK && pTag!=null && ((uint)Property.IfError(pTag)==(uint)Result.S_OK)) 
				Left=((MapiTypes.MapiInt32)pTag).Value;

			// Reset Tag to null, we need it for the following operations
			pTag=null;

			// Get Height
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message , NamedProps.Outlook.StickyNote.Height , out pTag)==(uint)Result.S_OK && pTag!=null && ((uint)Property.IfError(pTag)==(uint)Result.S_OK)) 
				Height=((MapiTypes.MapiInt32)pTag).Value;

			// Reset Tag to null, we need it for the following operations
			pTag=null;

			// Get Width
			if((uint)Property.Get((__MAPI33__INTERNALS__.MAPIProp)message , NamedProps.Outlook.StickyNote.Width , out pTag)==(uint)Result.S_OK && pTag!=null && ((uint)Property.IfError(pTag)==(uint)Result.S_OK)) 
				Width=((MapiTypes.MapiInt32)pTag).Value;
			
		}
		#endregion
	}

}
