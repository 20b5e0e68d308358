/*
 * Converts a schedule file from the older task format to the newer one in place: the old tasks are
 * loaded, the file is copied aside, and the Convertor output is written over the same path as
 * XmlSerializer XML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using GarneVio.DomainObjects;
using GarneVio.ScheduleTask4Fromat;
using GarneVio.ScheduleTask4Fromat.Serializer;
using GarneVio.ScheduleTasks4to5Convertor;
using Convertor = GarneVio.ScheduleTasks4to5Convertor.Convertor;

namespace ClientUpdater.Tasks
{
	public sealed class TaskConvertor : ITask
	{
	    private readonly string scheduleXmlFilePath;

	    public TaskConvertor(string scheduleXmlFilePath) 
		{
		    this.scheduleXmlFilePath = scheduleXmlFilePath;
		}

	    public void Execute( )
	    {
	        var schedulerSerializer = new SchedulerSerializer();
		    var fileInfo = new FileInfo( scheduleXmlFilePath );

	        ScheduleTasks tasks;
	        try
	        {
	            tasks = schedulerSerializer.LoadTasks(fileInfo.FullName);
	        }
	        catch (Exception e)
	        {
	            throw new DataException("Can't load tasks", e);
	        }

		    // The backup is taken only after a successful load, so an unreadable file surfaces as
		    // a DataException and is left untouched with no backup.
		    BackupOldSchedule( );
		    var convertor = new Convertor();

		    List<SchedulePluginTaskDo> convertedTasks = convertor.Convert(tasks);
		    XmlDocument doc = SerializeObject(convertedTasks);
		    doc.Save(scheduleXmlFilePath);
		}

	    private void BackupOldSchedule( )
        {
            // The backup path is the original path plus _v4, e.g. Schedule.xml_v4; an old backup
            // is deleted first because File.Copy without overwrite throws when the target exists.
            var backupFile = string.Format("{0}{1}", scheduleXmlFilePath, "_v4");
            if( File.Exists( backupFile ) )
                File.Delete( backupFile );

            File.Copy( scheduleXmlFilePath, backupFile );
		}

		private XmlDocument SerializeObject( object obj )
		{
			using( var memStream = new MemoryStream() )
			{
                var serializer = new XmlSerializer(obj.GetType());
				serializer.Serialize(memStream, obj);

                var xmlDocument = new XmlDocument();
				// Serialize leaves the stream at its end; rewinding lets Load read from the start.
				memStream.Position = 0;
				xmlDocument.Load(memStream);

				return xmlDocument;
			}
		}
	}
}
