using GarneVio.Business.Backuper.BackupEntities;
using System;
using System.Collections;
using System.Diagnostics;
using GarneVio.Business.Backuper.CheckSum;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.Interfaces;

namespace GarneVio.Business.Backuper.Versioning
{
	/// <summary>
	/// Manages the valid versions of the backup process (checksum comparison, file transfer),
	/// and enables transparant use of the right strategy to the caller.
	/// </summary>
	
	internal class BackupVersionsManager
	{
		#region Members

		private static BackupVersionsManager instance = new BackupVersionsManager();
		private Hashtable checkSumStrategies = new Hashtable();
		private Hashtable fileTransferStrategies = new Hashtable();

		#endregion


		#region Properties 

		public static BackupVersionsManager Instance
		{
			get { return instance; }
		}
		#endregion


		#region Construction & Finalization 

		private BackupVersionsManager()
		{
			this.RegisterStrategies();
		}
		#endregion
		

		#region Methods

		internal ICheckSumStrategy GetCheckSumStrategy(BackupAlgorithmVersion version)
		{
			Type strat = (Type)this.checkSumStrategies[version];
			ICheckSumStrategy cs = (ICheckSumStrategy)Activator.CreateInstance(strat);
			
			return cs;
		}

        internal IBackupStrategy GetBackupStrategy(BackupAlgorithmVersion version, INotifier subject, BackupProcessState state)
		{
			Type strat = (Type)this.fileTransferStrategies[version];
		    IBackupStrategy backupStrategy = (IBackupStrategy)Activator.CreateInstance(strat, subject, state, BackupService.Instance.SkipResouresCollector);

			return backupStrategy;			
		}		
		private void RegisterStrategies()
		{
			this.RegisterVersionStrategies(BackupAlgorithmVersion.Version_2003_01, typeof(ServiceCheckSumStrategy), typeof(BackupV2003Strategy));
			this.RegisterVersionStrategies(BackupAlgorithmVersion.Version_2004_01,typeof(XmlCheckSumStrategy), typeof(PatchingBackupStrategy));
		    this.RegisterVersionStrategies(BackupAlgorithmVersion.Version_Plugins_2006_01, typeof(XmlCheckSumStrategy), typeof(PluginBackupStrategy));

        }

		internal void RegisterCheckSumStrategy(Type strategy, params BackupAlgorithmVersion[] versions)
		{
			Trace.Assert(Array.IndexOf(strategy.GetInterfaces(), typeof(ICheckSumStrategy)) >= 0, "strategy must implement ICheckSumStrategy interface");

			foreach (var version in versions)
			{
				this.checkSumStrategies[version] = strategy;
			}
												
		}

		internal void RegisterFileTransferStrategy(Type strategy, params BackupAlgorithmVersion[] versions)
		{
			Trace.Assert(Array.IndexOf(strategy.GetInterfaces(), typeof(IBackupStrategy)) >= 0, "strategy must implement IBackupStrategy interface");

			foreach (var version in versions)
			{
				this.fileTransferStrategies[version] = strategy;
			}
		}
		
		internal void RegisterVersionStrategies(BackupAlgorithmVersion version, Type checkSumStrategy, Type fileTransferStrategy)
		{
			this.RegisterCheckSumStrategy(checkSumStrategy, version);
			this.RegisterFileTransferStrategy(fileTransferStrategy, version);
		}
		#endregion
	}
}
