/*
 * Collects the game's own log calls and the messages Unity reports, and writes them with
 * timestamps to text files in a "Logs" folder under the persistent data path. On a server log
 * request it reads the current file back and sends it through ClientManager. All state is static
 * and shared by every caller: the open writer, the current file path, the line count, the part
 * number and the failure flag. Write opens a file itself when none is open, and it starts a new
 * numbered part once DebugParameters.logMaxStrings lines are reached. Opening a file in overwrite
 * mode first deletes log files older than three days. After any write or open failure, nothing
 * more goes to disk for the rest of the session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using NLExtensions;

/*
 * Считывает логи и кидает в папку на телефоне.
 * Единственный метод должен вызываться для отправки логов - SendAdminMessage(), который вызывается
 * при запросе логов с сервера.
 * 
 */

namespace CALVENEX
{
    public class Logger : MonoBehaviour
    {
        /// <summary>
        /// The first enabled Logger. Log and LogError add a timestamp and write to the file only
        /// while it is set.
        /// </summary>
        private static Logger _instance;
        private static Logger instance => _instance;

        /// <summary>
        /// Full path of the file the writer currently targets. SendAdminMessage reads this file
        /// back and RenameLogFile moves it.
        /// </summary>
        private static string oldFileName = string.Empty;
        private static StreamWriter writer;
        /// <summary>
        /// Lines written since the current writer was opened. It is reset whenever a writer is
        /// created and after logs are sent.
        /// </summary>
        private static int stringsCount = 0;
        /// <summary>
        /// Part index for file names. It starts at 1, which adds no suffix, and each rollover in
        /// Write increments it. Nothing resets it.
        /// </summary>
        private static int number = 1;
        /// <summary>
        /// Set by any exception in CreateWriter or Write. Nothing in this class clears it, so after
        /// the first failure Write and SendAdminMessage stop touching the file.
        /// </summary>
        private static bool diskFull = false;

        static string _persistentDataPath = string.Empty;

        private static string logDirectory
        {
            get
            {
                // The platform path is read once and cached, with an empty string meaning not yet
                // read.
                if (_persistentDataPath.Length == 0)
                {
                    _persistentDataPath = Application.persistentDataPath;
                }
                return Path.Combine(_persistentDataPath, "Logs");
            }
        }

        private static string logFileName
        {
            get
            {
                // Each read builds a new name from the current time. The first part is
                // "log_<time>_.txt" and the third is "log_<time>_3.txt". The time uses the
                // "yyyy/MM/dd HH:mm:ss" pattern with separators turned into '_', and any character
                // still invalid in a file name is removed.
                return Path.Combine(logDirectory, ValidateFileName(("log_" + GetUniqueTimeData() + "_" + (number == 1 ? string.Empty : number.ToString()) + ".txt")));
            }
        }

        #region File

        /// <summary>
        /// Keeps the characters in their original order and drops every character that appears in
        /// Path.GetInvalidFileNameChars.
        /// </summary>
        private static string ValidateFileName(string badFileName)
        {
            char[] fileNameChars = badFileName.ToCharArray();
            char[] invalidChars = Path.GetInvalidFileNameChars();
            List<char> validFileName = new List<char>(fileNameChars.Length);
            int minInvalidChar = invalidChars.GetLowerBound(0);
            foreach (char fileNameChar in fileNameChars)
            {
                // When a character is not found, Array.IndexOf returns one less than the lower
                // bound (-1 for this zero-based array). So "less than the lower bound" means the
                // character is allowed and kept.
                if (Array.IndexOf(invalidChars, fileNameChar) < minInvalidChar)
                {
                    validFileName.Add(fileNameChar);
                }
            }
            return new string(validFileName.ToArray());
        }

        /// <summary>
        /// Returns the full paths of every file in the log folder, newest creation time first. The
        /// folder must exist, or DirectoryInfo.GetFiles throws.
        /// </summary>
        private static string[] GetLogFilesByDate()
        {
            DirectoryInfo directory = new DirectoryInfo(logDirectory);
            FileInfo[] files = directory.GetFiles().OrderByDescending(p => p.CreationTime).ToArray();
            string[] fileNames = new string[files.Length];
            for (int i = 0; i < fileNames.Length; i++)
            {
                fileNames[i] = files[i].FullName;
            }
            return fileNames;
        }

        /// <summary>
        /// Inserts a suffix before the file's extension and continues writing to the renamed file
        /// in append mode. The writer must be open on entry. string.Replace changes every ".txt" in
        /// the path, not only the last one.
        /// </summary>
        private static void RenameLogFile(string addString)
        {
            Log("Logger: renaming log file.");

            addString = ValidateFileName(addString);
            Directory.CreateDirectory(logDirectory);
            // The file has to be closed before File.Move can move it.
            writer.Close();
            writer.Dispose();

            string newFile = oldFileName.Replace(".txt", (addString + ".txt"));
            // A failed move is ignored, and the writer still opens newFile, which then starts as a
            // new file at that path.
            try { File.Move(oldFileName, newFile); }
            catch { }

            writer = new StreamWriter(newFile, true, System.Text.Encoding.UTF8);
            writer.AutoFlush = true;
        }

        private static bool CanDeleteLog(string file)
        {
            DateTime createTime = File.GetCreationTime(file);
            TimeSpan diff = DateTime.Now.Subtract(createTime);
            // TimeSpan.Days counts whole days only. A file 3 days 23 hours old gives 3 and is
            // kept; deletion starts at 4 full days.
            return diff.Days > 3;
        }

        #endregion

        #region UnityMethods

        void OnEnable()
        {
            // The handler is added even by a duplicate. Destroying that duplicate runs OnDisable,
            // which removes it again.
            Application.logMessageReceived += LogMessage;

            // OnDisable does not clear _instance, so re-enabling the same component takes this
            // branch again.
            if (_instance == null || _instance == this)
            {
                _instance = this;
                CALVENEX.Networking.ClientManager.onRequestLog += OnRequestLog;

                // The static writer can survive from an earlier enable, so a new one is made only
                // when none exists. The default overwrite mode also runs ClearAllLogs.
                if (writer == null)
                {
                    CreateWriter();
                }
            }
            else
            {
                Destroy(gameObject);
                return;
            }
        }

        /// <summary>
        /// With append false, old logs are cleared first and StreamWriter truncates any existing
        /// file at the new path. Any exception, such as failing to create the folder, list it or
        /// open the file, sets diskFull instead of propagating.
        /// </summary>
        private static void CreateWriter(bool append = false)
        {
            try
            {
                Directory.CreateDirectory(logDirectory);
                if (!append)
                {
                    ClearAllLogs();
                }
                // Reading logFileName here stamps the file with the current time and part number.
                oldFileName = logFileName;
                writer = new StreamWriter(oldFileName, append, Encoding.UTF8);
                writer.AutoFlush = true;
                stringsCount = 0;
            }
            catch
            {
                diskFull = true;
            }
        }

        void OnDisable()
        {
            Application.logMessageReceived -= LogMessage;
            if (_instance == this)
            {
                CALVENEX.Networking.ClientManager.onRequestLog -= OnRequestLog;
            }
        }

        /// <summary>
        /// The writer is shared and static, so only the singleton closes it; a destroyed duplicate
        /// leaves it open. The next Write after that creates a new file.
        /// </summary>
        void OnDestroy()
        {
            if (_instance == this && writer != null)
            {
                writer.Close();
                writer.Dispose();
                writer = null;
            }
        }

        #endregion

        /// <summary>
        /// The "log" test runs on the full path returned by GetFiles and is case-sensitive; names
        /// built by logFileName start with "log_". A file that cannot be deleted is skipped.
        /// </summary>
        private static void ClearAllLogs()
        {
            string[] files = Directory.GetFiles(logDirectory);
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i].Contains("log"))
                {
                    if (CanDeleteLog(files[i]))
                    {
                        try { File.Delete(files[i]); }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Lines go to the file only while diskFull is false, and any exception here sets it.
        /// </summary>
        private static void Write(string str)
        {
            if (!diskFull)
            {
                try
                {
                    if (writer == null)
                    {
                        // Opening lazily covers the first write and the writer being closed by
                        // OnDestroy or a failed SendAdminMessage. Because this uses overwrite
                        // mode, it also clears old logs.
                        CreateWriter();
                    }
                    writer.WriteLine(str);
                    stringsCount++;

                    // The rollover happens once stringsCount reaches logMaxStrings. With a limit
                    // of 1000, the 1000th line gives 1001 > 1000. A new file with the next number
                    // is then opened, and ClearAllLogs runs again.
                    if (stringsCount + 1 > DebugParameters.logMaxStrings)
                    {
                        number++;
                        stringsCount = 0;
                        if (writer != null)
                        {
                            writer.Close();
                            writer.Dispose();
                            writer = null;
                        }
                        CreateWriter();
                    }
                }
                catch
                {
                    diskFull = true;
                }
            }
        }

        /// <summary>
        /// Turns the timestamp into text usable inside a file name. For example, "yyyy/MM/dd
        /// HH:mm:ss" becomes "yyyy_MM_dd_HH_mm_ss".
        /// </summary>
        static string GetUniqueTimeData()
        {
            string time = TechManager.GetTimeData();
            time = time.Replace(":", "_");
            time = time.Replace("\\", "_");
            time = time.Replace("/", "_");
            time = time.Replace(" ", "_");
            return time;
        }

        /// <summary>
        /// Subscribed to ClientManager.onRequestLog by the active instance in OnEnable.
        /// </summary>
        private static void OnRequestLog()
        {
            SendAdminMessage("ADMIN REQUEST");
        }

        /// <summary>
        /// When writeLogs is off, the line goes to the Unity console. When it is on, the line goes
        /// to the file only if an instance exists; with no instance it is dropped.
        /// </summary>
        public static void Log(string log)
        {
            if (_instance != null)
            {
                log = TechManager.GetTimeData() + " " + log;
            }

            if (!DebugParameters.writeLogs)
            {
                Debug.Log(log);
            }
            else if (_instance != null)
            {
                Write(log);
            }
        }

        /// <summary>
        /// The console always receives the error. The file gets a copy prefixed with "Error:" only
        /// when an instance exists and writeLogs is on.
        /// </summary>
        public static void LogError(string log)
        {
            if (_instance != null)
            {
                log = TechManager.GetTimeData() + " " + log;
            }

            if (_instance != null && DebugParameters.writeLogs)
            {
                Write("Error:" + log);
            }
            Debug.LogError(log);
        }

        /// <summary>
        /// Receives every message Unity logs and drops those containing the given text. The rest
        /// get a prefix and, when present, the stack trace. Only LogType.Error goes to LogError;
        /// warnings, asserts, exceptions and plain logs go to Log.
        /// </summary>
        public void LogMessage(string message, string stackTrace, LogType type)
        {
            if (!message.Contains("host id out of bound id"))
            {
                string log = "Logger: unknown log message: " + message + (stackTrace.IsNullOrWhitespace() ? string.Empty : (", stacktrace: " + stackTrace)) + ".";
                if (type == LogType.Error)
                {
                    LogError(log);
                }
                else
                {
                    Log(log);
                }
            }
        }

        public static void SendAdminMessage(string text)
        {
            try
            {
                // Logged before the file is closed, so the request line is part of the text that
                // is sent.
                Log("Logger: sending admin message: " + text);

                // Closing flushes the writer and releases the file so it can be read in full.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }

                // This throws if no file was ever opened, because oldFileName is then empty. In
                // that case the catch logs the error, the writer stays null, and the next Write
                // opens a new file.
                string logs = File.ReadAllText(oldFileName);

                if (!diskFull)
                {
                    // Reopens the same file in append mode so logging continues after the sent
                    // text.
                    writer = new StreamWriter(oldFileName, true, System.Text.Encoding.UTF8);
                    writer.AutoFlush = true;
                    stringsCount = 0;
                }

                CALVENEX.Networking.ClientManager.SendLogs(text, logs);
            }
            catch (Exception e)
            {
                Log("Logger: log sending exception: " + e);
            }
        }
    }

}
