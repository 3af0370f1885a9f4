// Stand-in for the Nintendo SDK's nn::fs: save data mounted as a folder under Application.persistentDataPath/nn.fs/<mount name>, real file I/O.
using System;
using System.Collections.Generic;
using System.IO;

namespace nn.fs
{
    public enum EntryType
    {
        Directory,
        File
    }

    [Flags]
    public enum OpenFileMode
    {
        /// <summary>
        /// Only reading is imitated; nn::fs also has write and append modes.
        /// </summary>
        Read = 1
    }

    public struct FileHandle
    {
        internal int id;
    }

    public static class SaveData
    {
        /// <summary>
        /// Makes "mountName:/..." paths name files in the user's save folder, which is created if
        /// missing. Mounting the same name again points it at the same folder.
        /// </summary>
        public static Result Mount(string mountName, nn.account.Uid userId)
        {
            if (userId.value == 0)
            {
                return new Result(10, "UserNotExist");
            }
            if (string.IsNullOrEmpty(mountName) || mountName.IndexOfAny(new[] { ':', '/', '\\' }) >= 0)
            {
                return new Result(11, "InvalidMountName");
            }
            string root = Path.Combine(UnityEngine.Application.persistentDataPath, "nn.fs", mountName);
            Directory.CreateDirectory(root);
            lock (Mounts.Gate)
            {
                // Mounting a name that is already mounted points it at the folder again here,
                // where nn::fs reports the name as already mounted.
                Mounts.Roots[mountName] = root;
            }
            return Result.Success;
        }
    }

    public static class FileSystem
    {
        public static Result GetEntryType(out EntryType outValue, string path)
        {
            outValue = default(EntryType);
            string fullPath;
            Result result = Mounts.Resolve(path, out fullPath);
            if (!result.IsSuccess())
            {
                return result;
            }
            if (System.IO.File.Exists(fullPath))
            {
                outValue = EntryType.File;
                return Result.Success;
            }
            if (Directory.Exists(fullPath))
            {
                outValue = EntryType.Directory;
                return Result.Success;
            }
            return new Result(12, "PathNotFound");
        }
    }

    public static class File
    {
        private static readonly Dictionary<int, FileStream> openFiles = new Dictionary<int, FileStream>();
        private static int lastId;

        public static Result Open(out FileHandle outHandle, string path, OpenFileMode mode)
        {
            outHandle = default(FileHandle);
            string fullPath;
            Result result = Mounts.Resolve(path, out fullPath);
            if (!result.IsSuccess())
            {
                return result;
            }
            if (!System.IO.File.Exists(fullPath))
            {
                return new Result(12, "PathNotFound");
            }
            FileStream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            lock (openFiles)
            {
                lastId++;
                openFiles[lastId] = stream;
                outHandle.id = lastId;
            }
            return Result.Success;
        }

        public static Result GetSize(out long outValue, FileHandle handle)
        {
            outValue = 0;
            FileStream stream = Find(handle);
            if (stream == null)
            {
                return new Result(13, "InvalidHandle");
            }
            outValue = stream.Length;
            return Result.Success;
        }

        public static Result Read(FileHandle handle, long offset, byte[] buffer, long size)
        {
            FileStream stream = Find(handle);
            if (stream == null)
            {
                return new Result(13, "InvalidHandle");
            }
            if (offset < 0 || size < 0 || size > buffer.Length || offset + size > stream.Length)
            {
                return new Result(14, "OutOfRange");
            }
            stream.Position = offset;
            int done = 0;
            while (done < size)
            {
                int read = stream.Read(buffer, done, (int)size - done);
                if (read == 0)
                {
                    return new Result(14, "OutOfRange");
                }
                done += read;
            }
            return Result.Success;
        }

        public static void Close(FileHandle handle)
        {
            FileStream stream;
            lock (openFiles)
            {
                if (!openFiles.TryGetValue(handle.id, out stream))
                {
                    return;
                }
                openFiles.Remove(handle.id);
            }
            stream.Dispose();
        }

        internal static void Reset()
        {
            lock (openFiles)
            {
                foreach (FileStream stream in openFiles.Values)
                {
                    stream.Dispose();
                }
                openFiles.Clear();
            }
        }

        private static FileStream Find(FileHandle handle)
        {
            lock (openFiles)
            {
                FileStream stream;
                return openFiles.TryGetValue(handle.id, out stream) ? stream : null;
            }
        }
    }

    internal static class Mounts
    {
        internal static readonly object Gate = new object();
        internal static readonly Dictionary<string, string> Roots = new Dictionary<string, string>();

        internal static void Reset()
        {
            lock (Gate)
            {
                Roots.Clear();
            }
        }

        /// <summary>
        /// Turns "mountName:/dir/file" into the file's path in the mount's folder.
        /// </summary>
        internal static Result Resolve(string path, out string fullPath)
        {
            fullPath = null;
            int separator = path == null ? -1 : path.IndexOf(":/", StringComparison.Ordinal);
            if (separator <= 0)
            {
                return new Result(15, "InvalidPath");
            }
            string root;
            lock (Gate)
            {
                if (!Roots.TryGetValue(path.Substring(0, separator), out root))
                {
                    return new Result(16, "MountNameNotFound");
                }
            }
            string relative = path.Substring(separator + 2);
            foreach (string part in relative.Split('/'))
            {
                if (part == "..")
                {
                    return new Result(15, "InvalidPath");
                }
            }
            fullPath = relative.Length == 0 ? root : Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar));
            return Result.Success;
        }
    }
}
