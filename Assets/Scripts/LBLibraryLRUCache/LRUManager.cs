/*
 * Keeps a recency list of cached file paths next to the files themselves. ReadFile and WriteFile
 * move a path to the newest end through Touch, and each write then runs Trim, which deletes from
 * the oldest end until the listed files fit Capacity. The list lives only in memory, so after a
 * restart a file on disk counts toward the limit only once it is read or written again.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LBLibraryLRUCache
{
    /// <summary>
    /// A disk cache keyed by file path. Reads and writes mark a file as used; when the files written
    /// or read through it pass Capacity bytes, the least recently used ones are deleted.
    /// </summary>
    public class LRUManager : Singleton<LRUManager>
    {
        /// <summary>
        /// 200 MiB, that is 209,715,200 bytes, compared with the summed lengths of the listed
        /// files.
        /// </summary>
        public long Capacity = 200L * 1024 * 1024;

        private readonly LinkedList<string> mOrder = new LinkedList<string>();
        /// <summary>
        /// Maps each path to its node in mOrder so Touch can unlink it without a search; the two
        /// collections always hold the same paths.
        /// </summary>
        private readonly Dictionary<string, LinkedListNode<string>> mNodes = new Dictionary<string, LinkedListNode<string>>();

        /// <summary>
        /// Checks the disk only and does not count as a use, so the recency order is left as it
        /// was.
        /// </summary>
        public bool HasKey(string path)
        {
            return File.Exists(path);
        }

        public byte[] ReadFile(string path)
        {
            if (!File.Exists(path))
                return null;
            Touch(path);
            return File.ReadAllBytes(path);
        }

        public string ReadFileString(string path)
        {
            var data = ReadFile(path);
            return data == null ? null : Encoding.UTF8.GetString(data);
        }

        public void WriteFile(string path, string text)
        {
            WriteFile(path, Encoding.UTF8.GetBytes(text));
        }

        public void WriteFile(string path, byte[] data)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllBytes(path, data);
            Touch(path);
            Trim();
        }

        private void Touch(string path)
        {
            LinkedListNode<string> node;
            if (mNodes.TryGetValue(path, out node))
                mOrder.Remove(node);
            // Adding at the end makes this path the newest; a path seen for the first time is
            // simply appended.
            mNodes[path] = mOrder.AddLast(path);
        }

        private void Trim()
        {
            long total = 0;
            foreach (var path in mOrder)
                if (File.Exists(path))
                    total += new FileInfo(path).Length;
            // Count > 1 keeps the newest file even when it alone is over Capacity. With Capacity
            // 200 MB, writing A (150 MB) and then B (80 MB) gives 230 MB, so A, the oldest, is
            // deleted and 80 MB remains.
            while (total > Capacity && mOrder.Count > 1)
            {
                var oldest = mOrder.First.Value;
                mOrder.RemoveFirst();
                mNodes.Remove(oldest);
                if (File.Exists(oldest))
                {
                    total -= new FileInfo(oldest).Length;
                    File.Delete(oldest);
                }
            }
        }
    }
}
