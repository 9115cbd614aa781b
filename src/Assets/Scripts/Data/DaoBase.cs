/*
 * Base for storing one object of type T in a file under the Db directory, with file access done
 * through FileStorageManager. Each instance derives its path from the file name. All instances
 * sharing a file name share one lock object from a static map, so their saves, loads and deletes
 * on that file do not interleave. Load turns a FormatException into None, and LoadOrException
 * turns None into an exception.
 */
using Selririx.Moefan.Managers;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using System;

namespace Selririx.Moefan.Data
{
    public abstract class DaoBase<T>
    {
        protected static readonly string RootDirectory = "Db";

        protected readonly string filename;

        private readonly string filepath;

        /// <summary>
        /// Filled only by the constructor under rootLockObject, so LockObject finds its key once an
        /// instance exists.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, System.Object> lockMap = new System.Collections.Generic.Dictionary<string, System.Object>();
        private static System.Object rootLockObject = new System.Object();

        protected System.Object LockObject
        {
            get
            {
                return lockMap[this.filename];
            }
        }

        private DaoBase() { }

        /// <summary>
        /// The path is built from the name: "User.dat" becomes "Db/User.dat". The first instance
        /// for a file name creates its lock, and later instances reuse it.
        /// </summary>
        public DaoBase(string filename)
        {
            this.filename = filename;
            this.filepath = RootDirectory + "/" + this.filename;

            lock (rootLockObject)
            {
                if (!lockMap.ContainsKey(filename))
                {
                    var lockObject = new System.Object();
                    lockMap.Add(filename, lockObject);
                }
            }
        }

        public virtual bool Exists()
        {
            return ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Exists(filepath);
        }

        /// <summary>
        /// Creates Db if it is missing before writing, so the first save on a fresh install
        /// succeeds.
        /// </summary>
        public virtual void Save(T data)
        {
            lock (this.LockObject)
            {
                // directory check
                if (!ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.ExistsDirectory(RootDirectory))
                {
                    ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.CreateDirectory(RootDirectory);
                }

                ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Save<T>(filepath, data);
            }
        }

        /// <summary>
        /// Only FormatException becomes None; any other exception from loading reaches the caller.
        /// </summary>
        public virtual Option<T> Load()
        {
            lock (this.LockObject)
            {
                try
                {
                    return ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadObject<T>(filepath);
                }
                catch (FormatException)
                {
                    return new None<T>();
                }
            }
        }

        /// <summary>
        /// Throws the given exception, or an InvalidOperationException naming the file, when Load
        /// returns None.
        /// </summary>
        public virtual T LoadOrException(Exception exception = null)
        {
            Option<T> data = this.Load();
            if (!data.IsDefined())
            {
                if (exception == null)
                {
                    throw new System.InvalidOperationException("data not found: " + filename);
                }
                else
                {
                    throw exception;
                }
            }
            return data.Get();
        }

        public virtual void Delete()
        {
            lock (this.LockObject)
            {
                ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Delete(filepath);
            }
        }
    }
}
