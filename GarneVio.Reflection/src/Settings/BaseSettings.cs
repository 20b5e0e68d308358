/*
 * Abstract base for settings objects that persist themselves through SerializationManager and
 * expose a notification subject. Save and Load lock the instance, run the storage call, then call
 * the matching OnSave or OnLoad hook while the lock is still held.
 */
using System;
using GarneVio.Interfaces;

namespace GarneVio.Reflection.Settings
{
	[Serializable]
	public abstract class BaseSettings
	{
        /// <summary>
        /// Kept out of both reflection storage and binary serialization.
        /// </summary>
        [Serialization.MemberStorage(false)]
        [NonSerialized]
        protected INotifier subject;

        [Serialization.MemberStorage(false)]
        public ISubject Subject
        {
            get { return this.subject; }
        }

		protected BaseSettings(string derivedClassName)
		{
			this.subject = new Subject(derivedClassName);
		}

		protected virtual void Save()
		{
			lock (this)
			{
				Serialization.SerializationManager.WriteObject(this);
				this.OnSave();
			}
		}

		protected virtual void Load()
		{
			lock (this)
			{
				Serialization.SerializationManager.ReadObject(this);
				this.OnLoad();
			}
		}

        protected virtual void OnSave() {}
        protected virtual void OnLoad() {}
	}
}
