/*
 * A status-log entry for one document: Create stamps it with the task's FileNameStem and the
 * current UTC time, and CompareTo compares by time alone, so sorting a list of entries puts the
 * oldest first.
 */
using System;
using A;

namespace Question.Services.Converters
{
    /// <summary>
    /// One document's entry in the status log; entries order oldest first.
    /// </summary>
    public class FileStatus : IComparable<FileStatus>
    {
        public string docid { get; set; }
        public int status { get; set; }
        public string message { get; set; }
        public DateTime time { get; set; }

        public static FileStatus Create(ConversionTask task, int code, string message)
        {
            return new FileStatus { docid = task.FileNameStem, status = code, message = message, time = DateTime.UtcNow };
        }

        public int CompareTo(FileStatus other)
        {
            return time.CompareTo(other.time);
        }
    }
}
