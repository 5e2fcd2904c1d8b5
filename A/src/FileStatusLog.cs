/*
 * Keeps a JSON array of file status entries, one per document id, by reading the whole file,
 * replacing the entry for the incoming docid, trimming the list and writing it back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kiss.Json;
using System.IO;

namespace A
{
    public class FileStatusLog
    {
        private const Int32 Max_Length = 98;

        public static void UpdateStatusLog(Question.Services.Converters.FileStatus status, String jsonPath)
        {
            if (status == null)
            {
                Kiss.LogManager.GetLogger<FileStatusLog>().Error(Resources.Texts.NullStatusError());
                return;
            }

            var list = new List<Question.Services.Converters.FileStatus>();
            var jsonser = new JavaScriptSerializer();

            String jsonStr = Resources.Texts.Empty();
            if (File.Exists(jsonPath))
            {
                var sr = new StreamReader(jsonPath, System.Text.Encoding.UTF8);
                jsonStr = sr.ReadToEnd();
                sr.Close();
                list = jsonser.Deserialize<List<Question.Services.Converters.FileStatus>>(jsonStr);
                if (list == null)
                    list = new List<Question.Services.Converters.FileStatus>();
            }

            var dir = System.IO.Path.GetDirectoryName(jsonPath);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);


            // Only the first entry with a matching docid is removed before the new one is
            // appended, so the latest status goes to the end.
            for (int i = 0; i < list.Count; i++)
            {
                if (status.docid.Equals(list[i].docid))
                {
                    list.Remove(list[i]);
                    break;
                }
            }

            // With 99 or more entries left, the list is sorted by FileStatus's own ordering and
            // its first element dropped, so a normal update keeps at most 99 entries.
            if (list.Count > Max_Length)
            {
                list.Sort();
                list.RemoveAt(0);
            }

            list.Add(status);

            var jsonBuilder = new StringBuilder();
            jsonser.Serialize(list, jsonBuilder);
            // The file is rewritten in full as UTF-8, the same encoding it is read with.
            using (var sw = new StreamWriter(jsonPath, false, System.Text.Encoding.UTF8))
            {
                sw.Write(jsonBuilder.ToString());
                sw.Close();
            }
        }
    }

}
