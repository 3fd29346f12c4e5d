/*
 * A SOAP extension, switched on per web method by SoapLoggerAttribute, that appends every outgoing
 * and incoming SOAP message to a text file. The file goes in the directory named by the
 * SoapLogDirectory app setting. ChainStream puts an in-memory buffer in place of the network
 * stream. After serialization the buffer is logged and copied to the real stream; before
 * deserialization the real stream is copied into the buffer, logged and rewound for the framework
 * to read. Initialize picks one timestamped file per extension instance and, when enough logs
 * exist, deletes the oldest. Nothing is written if the directory is missing.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Services.Protocols;


namespace Galmelia.Diagnostics
{
    [AttributeUsage(AttributeTargets.Method)]
    public class SoapLoggerAttribute : SoapExtensionAttribute
	{
		/// <summary>
		/// Backs the Priority property, which the SOAP runtime reads from the attribute to order
		/// extensions.
		/// </summary>
		private int priority;

		public override Type ExtensionType  
		{
			get 
			{
				return typeof(SoapLogger);
			}
		}

		public override int Priority
		{
			get
			{
				return this.priority;
			}

			set
			{
				this.priority = value;
			}
		}
	}

    public class SoapLogger : SoapExtension
    {
		private const string m_FilePrefix = "Soaplog";
		private const string m_FileExtension ="txt";
        private int m_LogFileCount = 1000;
        private string m_FileName;
        private string m_LogFileDirectory;
		private Stream m_InternalStream;
		private Stream m_OriginalStream;
        private bool m_CanSaveFile;

		/// <summary>
		/// No per-method state is prepared; Initialize receives null and reads its settings from
		/// configuration itself.
		/// </summary>
		public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
		{
			return null;
		}

		public override object GetInitializer(Type serviceType)
		{
			return null;
		}


		public override void Initialize(object initializer)
		{
            this.m_LogFileDirectory = ConfigurationManager.AppSettings["SoapLogDirectory"];
            
            
            // Directory.Exists returns false for null, so a missing SoapLogDirectory setting also
            // turns logging off.
            if(!Directory.Exists(this.m_LogFileDirectory))
            {
                this.m_CanSaveFile = false;
                return;
            }
            this.m_CanSaveFile = true;
            // The name carries a timestamp and a unique suffix, which keeps instances started
            // within the clock's resolution on separate files.
            this.m_FileName = string.Format("{0}{1} {3:N}.{2}", m_FilePrefix, DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss.fffffff"), m_FileExtension, Guid.NewGuid());
            this.m_FileName = Path.Combine(this.m_LogFileDirectory, this.m_FileName);
			
            int count;
            // A missing or non-numeric SoapLogFileCount keeps the default of 1000.
            if (Int32.TryParse(ConfigurationManager.AppSettings["SoapLogFileCount"], out count))
            {
                this.m_LogFileCount = count;
            }

            this.RemoveOldLogs();
		}

        /// <summary>
        /// Reads the whole source as text and writes it with a trailing newline. The reader and
        /// writer are not disposed, which leaves both streams open, and the flush pushes the text
        /// into the target.
        /// </summary>
        private void CopyStream(Stream fromStream, Stream toStream)
        {
            StreamReader reader = new StreamReader(fromStream);
            StreamWriter writer = new StreamWriter(toStream);
            writer.WriteLine(reader.ReadToEnd());
            writer.Flush();
        }

        /// <summary>
        /// Counts the files matching "Soaplog*.txt" in the top directory only. When the count has
        /// reached the limit, it sorts them by creation time and deletes only the oldest one. For
        /// example, with a limit of 1000 and 1000 files, one is deleted, and this instance's first
        /// write brings the total back to 1000.
        /// </summary>
        private void RemoveOldLogs()
        {
            DirectoryInfo dirInfo = new DirectoryInfo(this.m_LogFileDirectory);
            FileInfo[] logFiles = dirInfo.GetFiles(string.Format("{0}*.{1}", m_FilePrefix, m_FileExtension), SearchOption.TopDirectoryOnly);
            if (logFiles.Length >= this.m_LogFileCount)
            {
                Array.Sort(logFiles,
                    delegate(FileInfo x, FileInfo y)
                    {
                        return DateTime.Compare(x.CreationTime, y.CreationTime);
                    });

                File.Delete(logFiles[0].FullName);
            }
        }

		private void LogMessage(Stream soapMessageStream)
		{
            if (this.m_CanSaveFile)
            {
                using (FileStream fs = new FileStream(this.m_FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    if (fs.Length > 0)
                    {
                        // The entry is appended after the file's last character.
                        fs.Position = fs.Length;
                    }

                    // The reader is not disposed, so the message stream stays open for the copy
                    // made after logging.
                    StreamReader reader = new StreamReader(soapMessageStream);
                    string xmlLog = reader.ReadToEnd();

                    using (TextWriter w = new StreamWriter(fs))
                    {
                        w.Write("**************** " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fffffff"));
                        w.WriteLine(string.Empty);
                        // HTML entities are decoded before writing, so for example "&lt;" is
                        // logged as "<" and the log text can differ from the bytes on the wire.
                        HttpUtility.HtmlDecode(xmlLog, w);
                        w.WriteLine(string.Empty);
                    }
                }
            }

		}

		public override void ProcessMessage(SoapMessage message)
		{
			switch(message.Stage)
			{
				case SoapMessageStage.BeforeSerialize:					
					break;

				case SoapMessageStage.AfterSerialize:					
					// The buffer is rewound before logging and again before the copy, because each
					// of those reads it to the end.
					this.m_InternalStream.Position = 0;
					this.LogMessage( this.m_InternalStream);
					this.m_InternalStream.Position = 0;
					this.CopyStream(this.m_InternalStream, this.m_OriginalStream);
					break;

				case SoapMessageStage.BeforeDeserialize:					
					// The network data is copied into the buffer first, and the buffer is rewound
					// at the end so the framework deserializes from its start.
					this.CopyStream(this.m_OriginalStream, this.m_InternalStream);
					this.m_InternalStream.Position = 0;
					this.LogMessage( this.m_InternalStream);
					this.m_InternalStream.Position = 0;
					break;

				case SoapMessageStage.AfterDeserialize:					
					break;
			}
		}

		public override Stream ChainStream(Stream stream)
		{
			// The returned MemoryStream is what the framework writes outgoing messages to and
			// reads incoming messages from, which is why ProcessMessage copies between it and the
			// original stream.
			this.m_OriginalStream = stream;
			this.m_InternalStream = new MemoryStream();
			return this.m_InternalStream;
		}
	}
}
