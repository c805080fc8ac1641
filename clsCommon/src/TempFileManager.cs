/*
 * Hands out unique paths in the application's temp folder and deletes each file once the object
 * that asked for it has been garbage-collected. Create only reserves a path: it records the path
 * in FileCache and keeps a WeakReference to the owner in ReferenceCache, both keyed by the same
 * full path. A background thread checks those weak references every 30 seconds and removes the
 * entries whose owners are gone. The finalizer stops that thread and removes every remaining file.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.IO;

namespace FIRE
{
    public class TempFileManager
    {
        private readonly string TempDirectory;
        private readonly DirectoryInfo TempDirectoryInfo;
        private Thread tGarbageCollector;

        public class TempFileData
        {
            public string FullPath { get { return System.IO.Path.Combine(Path, Name); } }
            public readonly string Path = string.Empty;
            public readonly string Name = string.Empty;
            public readonly DateTime TimeCreated = DateTime.MinValue;
            /// <summary>
            /// Set to the manager itself by Create; the caller's owner is held only through the
            /// WeakReference in ReferenceCache.
            /// </summary>
            public readonly object Owner;

            public TempFileData(object Owner, string FullPath)
            {
                this.Owner = Owner;
                this.Path = System.IO.Path.GetDirectoryName(FullPath);
                this.Name = System.IO.Path.GetFileName(FullPath);
                this.TimeCreated = new DateTime(DateTime.Now.Ticks);
            }
        }

        private Hashtable FileCache = new Hashtable();
        private Hashtable ReferenceCache = new Hashtable();

        public TempFileManager()
        {
            TempDirectory = Tools.Pathing.AppTempDirectory;
            if (!Directory.Exists(TempDirectory))
                TempDirectoryInfo = Directory.CreateDirectory(TempDirectory);
            // A background thread, so it does not keep the program running.
            this.tGarbageCollector = new Thread(GarbageCollector) { IsBackground = true };
            this.tGarbageCollector.Start();
        }
        private void GarbageCollector()
        {
            while (true)
            {
                Thread.Sleep(new TimeSpan(0, 0, 30));
                if (FileCache.Count > 0)
                {
                    // Iterates a copy of the values, since Remove changes FileCache and changing a
                    // Hashtable while enumerating it throws.
                    ArrayList List = new ArrayList(FileCache.Values);
                    foreach (TempFileData TFD in List)
                    {
                        // IsAlive turns false once the owner has been collected; a file that
                        // cannot yet be deleted stays tracked for the next pass.
                        if (!((WeakReference)ReferenceCache[TFD.FullPath]).IsAlive)
                            this.Remove(TFD.FullPath);
                    }
                }

            }
        }
        ~TempFileManager()
        {
            this.tGarbageCollector.Abort();
            if (FileCache.Count > 0)
            {
                ArrayList List = new ArrayList(FileCache.Values);
                foreach (TempFileData TFD in List)
                {
                    this.Remove(TFD.FullPath);
                }
            }
        }
        public string Create(object Owner)
        {
            return this.Create(Owner, string.Empty);
        }
        /// <summary>
        /// With no suggested name a new unique name is used; an existing file returns an empty
        /// string, and a suggested path already tracked makes Hashtable.Add throw.
        /// </summary>
        public string Create(object Owner, string SuggestedFileName)
        {
            // A blank or whitespace-only suggestion is replaced by a GUID in N format (32 hex
            // digits, no dashes) inside the temp directory.
            TempFileData TFD = new TempFileData(this,
                Path.Combine(
                    this.TempDirectory,
                    SuggestedFileName.Trim().Length > 0 ? SuggestedFileName : Guid.NewGuid().ToString("N")));
            if (File.Exists(TFD.FullPath))
                return string.Empty;
            FileCache.Add(TFD.FullPath, TFD);
            ReferenceCache.Add(TFD.FullPath, new WeakReference(Owner));
            return TFD.FullPath;
        }
        /// <summary>
        /// Takes a bare file name and resolves it against the temp directory before removing.
        /// </summary>
        public void RemoveFile(string FileName)
        {
            Remove(Path.Combine(TempDirectory, FileName));
        }
        /// <summary>
        /// An untracked path is ignored. A path that was reserved but never written is simply
        /// dropped, since File.Delete does not fail on a missing file.
        /// </summary>
        public void Remove(string FullPath)
        {
            TempFileData TFD = (TempFileData)FileCache[FullPath];
            if (TFD != null)
            {
                // The file is deleted before the entries are dropped, so a failing delete (a file
                // still open) leaves the path tracked for a later pass.
                try
                {
                    File.Delete(TFD.FullPath);
                }
                catch (IOException)
                {
                    return;
                }
                FileCache.Remove(FullPath);
                ReferenceCache.Remove(FullPath);
            }
        }
    }
}
