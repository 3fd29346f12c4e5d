using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Galmelia.Monitoring.Inbox.Interfaces;

namespace Galmelia.Monitoring.Inbox
{
    /// <summary>
    /// Watches one folder; reports arrivals through OnDocumentReceive once started, and also
    /// answers polling through InboxContainsDocuments. Both paths apply the same extension filters.
    /// </summary>
    public class InboxFolderMonitor : IAsynchronousInboxMonitor, ISynchronousInboxMonitor
    {
        private FileSystemWatcher m_Watcher;
        private TraceSource m_TraceSource = Galmelia.Diagnostics.TraceSourceSingleton.GetInstance(Assembly.GetExecutingAssembly().GetName().Name);
        private string m_InboxFolderPath = "";
        private IList<string> m_Filters = new List<string>();
        private string m_MonitorName = String.Empty;

        public event EventHandler OnDocumentReceive;
        
        /// <summary>
        /// Класс предоставлет два метода мониторинга: 
        /// Асинхронный с помощью события OnDocumentReceive и полученю ссылки на FileSystemWatcher объектт
        /// Синхронный с помощью метода InboxContainsDocuments
        /// </summary>
        /// <param name="Name">Имя монитора</param>
        /// <param name="inboxPath">Путь к папке, за которой будет наблюдать данный монитор</param>
        /// <param name="filters">Фильтры для имен файлов, которые будут учитываться данным монитором</param>
        public InboxFolderMonitor(string Name, string inboxPath, IList<string> filters)
        {
            // The folder must exist when the monitor is built; a missing folder throws here, so
            // callers creating many monitors must expect per-folder failure.
            if (!Directory.Exists(inboxPath))
                throw new DirectoryNotFoundException("Directory '" + inboxPath + "' to monitor not found");

            m_InboxFolderPath = inboxPath;
            
            m_Watcher = new FileSystemWatcher();
            m_Watcher.Path = m_InboxFolderPath;
            // Only Created is handled, so files renamed or moved into the folder raise no event;
            // such files are found only by the periodic InboxContainsDocuments poll.
            m_Watcher.Created += new FileSystemEventHandler(NewFileDetected);
            
            // A null filter list keeps the empty list, and an empty list accepts every file.
            if (filters != null)
                m_Filters = filters;
            
            m_MonitorName = Name;
        }

        /// <summary>
        /// Возвращает имя монитора
        /// </summary>
        public string Name
        {
            get
            {
                return m_MonitorName;
            }
            set
            {
                m_MonitorName = value;
            }
        }

        /// <summary>
        /// Устанавливает свойство EnableRaisingEvents, тем самым активируя мониторинг и генерацию события OnDocumentReceive
        /// </summary>
        public void StartMonitoring()
        {
            // With no subscriber the watcher is never enabled, so OnDocumentReceive handlers must
            // be attached before StartMonitoring.
            if (OnDocumentReceive != null)
            {
                m_Watcher.EnableRaisingEvents = true;
            }
        }
        /// <summary>
        /// Сбрасывает свойство EnableRaisingEvents
        /// </summary>
        public void StopMonitoring()
        {
            m_Watcher.EnableRaisingEvents = false;
        }

        private void NewFileDetected(object source, FileSystemEventArgs e)
        {
            //Если FileName соответствует фильтрам и если есть манипуляторы, то генерируется событие,
            //которое передается манипуляторам
            if (FileNameSatisfiesFilters(e.Name) && OnDocumentReceive != null)
                OnDocumentReceive(this, null);
        }
        /// <summary>
        /// Проверяет необходимость обработки данного файла, исходя из заданных фильтров
        /// </summary>
        /// <param name="fileName">Имя проверяемого файла</param>
        /// <returns>True - если файл подпадает под указанные фильтры</returns>
        private bool FileNameSatisfiesFilters(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            // Filters are compared without the dot and ignoring case, so the filter "xml" matches
            // "a.XML"; a file with no extension yields "" and matches only an empty filter.
            extension = extension.TrimStart('.');
            
            if (m_Filters.Count == 0)
                return true;

            for (int i = 0; i < m_Filters.Count; ++i)
            {
                if (String.Compare(extension, m_Filters[i], StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Проверка на наличие документов в папке инбокса, которая учитывает фильтрацию документов по расширениям
        /// </summary>
        /// <returns></returns>
        public bool InboxContainsDocuments()
        {
            try
            {
                // Only the top folder is listed; subfolders are not searched.
                string[] fileNames = Directory.GetFiles(m_InboxFolderPath);

                foreach (string files in fileNames)
                {
                    if (FileNameSatisfiesFilters(files))
                        return true;
                }

                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
