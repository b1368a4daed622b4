/*
 * Holds every Log made through it in one shared instance, grouped into a list per kind of
 * operation. CreateLog is the way in: it numbers the new log one above the highest id in any list
 * and files it by its LogType through addLog. getMaxUsedId, TryFindLog and Clear each walk all
 * eleven lists, so a new list has to be added to all three, to addLog and to a property. The lists
 * are returned directly, so callers can read and change them.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Logging
{
    public sealed class LoggingCenter : ObservableObject
    {
        private static readonly LoggingCenter _instance;
        /// <summary>
        /// The static constructor creates the single instance once, before Instance is first read;
        /// the private constructor keeps other code from creating more.
        /// </summary>
        static LoggingCenter()
        {
            _instance = new LoggingCenter();
        }

        public static LoggingCenter Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Each list holds its logs in creation order; an id given by CreateLog differs from every
        /// id then held in any list.
        /// </summary>
        private List<Log> _projectDeserializingLogs = new List<Log>();
        private List<Log> _ifcImportLogs = new List<Log>();
        private List<Log> _igesImportLogs = new List<Log>();
        private List<Log> _dxfImportLogs = new List<Log>();
        private List<Log> _atena3dImportLogs = new List<Log>();
        private List<Log> _gidImportLogs = new List<Log>();
        private List<Log> _scriptLogs = new List<Log>();
        private List<Log> _inpLogs = new List<Log>();
        private List<Log> _gCodeLogs = new List<Log>();
        private List<Log> _geometryControlLogs = new List<Log>();
        private List<Log> _geometryRepairLogs = new List<Log>();

        private LoggingCenter()
        {
        }

        /// <summary>
        /// Each getter returns the live list, so adding to it directly skips CreateLog's id
        /// numbering.
        /// </summary>
        public List<Log> ProjectDeserializingLogs
        {
            get
            {
                return _projectDeserializingLogs;
            }
        }

        public List<Log> IfcImportLogs
        {
            get
            {
                return _ifcImportLogs;
            }
        }

        public List<Log> IgesImportLogs
        {
            get
            {
                return _igesImportLogs;
            }
        }

        public List<Log> DxfImportLogs
        {
            get
            {
                return _dxfImportLogs;
            }
        }

        public List<Log> Atena3dImportLogs
        {
            get
            {
                return _atena3dImportLogs;
            }
        }

        /// <summary>
        /// This one list collects all five GiD import LogTypes, as addLog shows.
        /// </summary>
        public List<Log> GiDImportLogs
        {
            get
            {
                return _gidImportLogs;
            }
        }

        public List<Log> ScriptLogs
        {
            get
            {
                return _scriptLogs;
            }
        }

        public List<Log> InpLogs
        {
            get
            {
                return _inpLogs;
            }
        }

        public List<Log> GCodeLogs
        {
            get
            {
                return _gCodeLogs;
            }
        }

        public List<Log> GeometryControlLogs
        {
            get
            {
                return _geometryControlLogs;
            }
        }

        public List<Log> GeometryRepairLogs
        {
            get
            {
                return _geometryRepairLogs;
            }
        }

        /// <summary>
        /// Returns 0 when all lists are empty, so the first log gets id 1. Empty lists are skipped
        /// because Enumerable.Max throws on an empty sequence. Example: ids 1 and 4 in one list and
        /// 3 in another give 4, so the next log gets 5.
        /// </summary>
        private int getMaxUsedId()
        {
            int maxUsedId = 0;
            if (ProjectDeserializingLogs.Count > 0)
            {
                maxUsedId = Math.Max(ProjectDeserializingLogs.Max(l => l.Id), maxUsedId);
            }
            if (Atena3dImportLogs.Count > 0)
            {
                maxUsedId = Math.Max(Atena3dImportLogs.Max(l => l.Id), maxUsedId);
            }
            if (IfcImportLogs.Count > 0)
            {
                maxUsedId = Math.Max(IfcImportLogs.Max(l => l.Id), maxUsedId);
            }
            if (IgesImportLogs.Count > 0)
            {
                maxUsedId = Math.Max(IgesImportLogs.Max(l => l.Id), maxUsedId);
            }
            if (DxfImportLogs.Count > 0)
            {
                maxUsedId = Math.Max(DxfImportLogs.Max(l => l.Id), maxUsedId);
            }
            if (GiDImportLogs.Count > 0)
            {
                maxUsedId = Math.Max(GiDImportLogs.Max(l => l.Id), maxUsedId);
            }
            if (ScriptLogs.Count > 0)
            {
                maxUsedId = Math.Max(ScriptLogs.Max(l => l.Id), maxUsedId);
            }
            if (InpLogs.Count > 0)
            {
                maxUsedId = Math.Max(InpLogs.Max(l => l.Id), maxUsedId);
            }
            if (GCodeLogs.Count > 0)
            {
                maxUsedId = Math.Max(GCodeLogs.Max(l => l.Id), maxUsedId);
            }
            if (GeometryControlLogs.Count > 0)
            {
                maxUsedId = Math.Max(GeometryControlLogs.Max(l => l.Id), maxUsedId);
            }
            if (GeometryRepairLogs.Count > 0)
            {
                maxUsedId = Math.Max(GeometryRepairLogs.Max(l => l.Id), maxUsedId);
            }
            return maxUsedId;
        }

        /// <summary>
        /// Copies all lists into one and returns the first log with that id, or null when none
        /// matches.
        /// </summary>
        public Log TryFindLog(int id)
        {
            List<Log> allLogs = new List<Log>();
            allLogs.AddRange(ProjectDeserializingLogs);
            allLogs.AddRange(Atena3dImportLogs);
            allLogs.AddRange(IfcImportLogs);
            allLogs.AddRange(IgesImportLogs);
            allLogs.AddRange(DxfImportLogs);
            allLogs.AddRange(GiDImportLogs);
            allLogs.AddRange(ScriptLogs);
            allLogs.AddRange(InpLogs);
            allLogs.AddRange(GCodeLogs);
            allLogs.AddRange(GeometryControlLogs);
            allLogs.AddRange(GeometryRepairLogs);

            return allLogs.FirstOrDefault(l => l.Id == id);
        }

        /// <summary>
        /// After this, ids start again from 1 on the next CreateLog; logs still referenced
        /// elsewhere stay usable, but TryFindLog no longer finds them.
        /// </summary>
        public void Clear()
        {
            _projectDeserializingLogs.Clear();
            _atena3dImportLogs.Clear();
            _gidImportLogs.Clear();
            _ifcImportLogs.Clear();
            _igesImportLogs.Clear();
            _dxfImportLogs.Clear();
            _scriptLogs.Clear();
            _inpLogs.Clear();
            _gCodeLogs.Clear();
            _geometryControlLogs.Clear();
            _geometryRepairLogs.Clear();
        }

        /// <summary>
        /// Example: with logs 1 to 3 stored, the new log gets id 4 and is added to the list for its
        /// logType before it is returned.
        /// </summary>
        public Log CreateLog(LogType logType, string logHeader = null)
        {
            Log log = new Log(getMaxUsedId() + 1, logType, logHeader);
            addLog(log);

            return log;
        }

        private void addLog(Log log)
        {
            // Any LogType with no case here leaves the log in no list, so CreateLog still returns
            // it, but TryFindLog cannot find it and getMaxUsedId ignores its id.
            switch (log.LogType)
            {
                case LogType.Atena3dImport:
                    _atena3dImportLogs.Add(log);
                    break;
                case LogType.GIDprojectImport:
                case LogType.GIDmaterialsImport:
                case LogType.GIDproblemDataImport:
                case LogType.GIDgeometryImport:
                case LogType.GIDconditionImport:
                    _gidImportLogs.Add(log);
                    break;
                case LogType.IfcImport:
                    _ifcImportLogs.Add(log);
                    break;
                case LogType.IgesImport:
                    _igesImportLogs.Add(log);
                    break;
                case LogType.DxfImport:
                    _dxfImportLogs.Add(log);
                    break;
                case LogType.ProjectDeserializing:
                    _projectDeserializingLogs.Add(log);
                    break;
                case LogType.ScriptExecuting:
                    _scriptLogs.Add(log);
                    break;
                case LogType.InpExport:
                    _inpLogs.Add(log);
                    break;
                case LogType.GCodeImport:
                    _gCodeLogs.Add(log);
                    break;
                case LogType.GeometryControl:
                    _geometryControlLogs.Add(log);
                    break;
                case LogType.GeometryRepair:
                    _geometryRepairLogs.Add(log);
                    break;
            }
        }
    }
}
