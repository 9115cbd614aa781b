/*
 * Extends DaoBase for files holding a List<T> and adds a per-scene memory cache in
 * SceneMemoryStorageManager, keyed by file name. The first read in a scene loads the file, or an
 * empty list, into the cache. Find, Count, Select and SelectAll then read the cache, while Save
 * and Delete update file and cache together under the file's lock. Add reads the file directly
 * rather than the cache, then saves.
 */
using Selririx.Moefan.Managers;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using UniLinq;

namespace Selririx.Moefan.Data
{
    public class DaoListBase<T> : DaoBase<List<T>>
    {
        public DaoListBase(string filename) : base(filename) { }

        /// <summary>
        /// Returns the cached list itself, not a copy, so callers in this class only iterate it.
        /// </summary>
        private List<T> GetData()
        {
            lock (this.LockObject)
            {
                if (!SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Exists(filename))
                {
                    List<T> data = this.Load().GetOrElse(new List<T>());
                    SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Save<List<T>>(filename, data);
                }

                return SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Load<List<T>>(filename).GetOrException();
            }
        }

        public void Add(T value)
        {
            // Starts from an empty list when the file is missing or unreadable.
            List<T> list = this.Load().GetOrElse(new List<T>());
            list.Add(value);
            this.Save(list);
        }

        public void Add(List<T> values)
        {
            // Skips the file write when there is nothing to add.
            if (values.IsEmpty())
            {
                return;
            }

            List<T> list = this.Load().GetOrElse(new List<T>());
            list.AddRange(values);
            Save(list);
        }

        /// <summary>
        /// 指定された条件に最初にマッチするエレメントを返却します。指定された条件に一致するエレメントが無いとき、None を返却します。
        /// </summary>
        public Option<T> Find(Func<T, bool> filter)
        {
            foreach (var value in GetData())
            {
                if (filter(value))
                {
                    return new Some<T>(value);
                }
            }
            return new None<T>();
        }

        /// <summary>
        /// Counts in an int and widens it to long on return.
        /// </summary>
        public long Count(Func<T, bool> filter)
        {
            int count = 0;
            foreach (var value in GetData())
            {
                if (filter(value))
                {
                    count++;
                }
            }
            return count;
        }

        public List<T> Select(Func<T, bool> filter)
        {
            List<T> ret = new List<T>();
            foreach (var value in GetData())
            {
                if (filter(value))
                {
                    ret.Add(value);
                }
            }
            return ret;
        }

        /// <summary>
        /// Copies the list so callers can change it without touching the cache; the elements
        /// themselves are shared.
        /// </summary>
        public List<T> SelectAll()
        {
            return new List<T>(GetData());
        }

        /// <summary>
        /// C# locks are reentrant, so base.Save taking the same lock on this thread does not block.
        /// The saved list instance itself becomes the cache entry.
        /// </summary>
        public override void Save(List<T> data)
        {
            lock (this.LockObject)
            {
                base.Save(data);
                SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Save<List<T>>(filename, data);
            }
        }

        public override void Delete()
        {
            lock (this.LockObject)
            {
                base.Delete();
                SceneSelririxMonoBehaviour<SceneMemoryStorageManager>.Instance.Delete(filename);
            }
        }
    }
}
