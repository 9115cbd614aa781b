/*
 * Runs jobs on one background thread and lets coroutines wait for them. RequestCoroutine wraps a
 * Func<object> in a SimpleThreadJob and queues it. It then polls at each frame end until the job's
 * callback, which runs on the worker thread, clears a flag, and passes the result to onFinish on
 * the main thread. ThreadWork takes the head of the list, runs it, marks it IsEnd, invokes
 * Callback and removes it, so jobs run one at a time in request order. Awake starts the thread and
 * OnDestroy aborts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// 簡単なマルチスレッド対応するためのマネージャ
    /// 待たせられるメソッドを走らせつつ、UnityのCoroutineで協調動作させることを想定して作った
    /// つまり、Coroutineで待たせつつ、
    /// マルチスレッドで処理を行わせて終わったら再開 というテンプレとして
    /// このクラスを使う
    /// </summary>
    public class SimpleThreadManager : ApplicationSelririxMonoBehaviour<SimpleThreadManager>
    {
        /// <summary>
        /// Result is written by DoProcess. Callback is invoked on the worker thread after the run,
        /// even if DoProcess threw.
        /// </summary>
        public abstract class ThreadJob
        {
			public abstract void DoProcess ();
			public object Result { get; protected set; }
			public Action<ThreadJob> Callback { get; set; }

            /// <summary>
            /// A job already marked true when it reaches the head of the queue is removed without
            /// running and without its callback.
            /// </summary>
            private bool isEnd;
            /// <summary>
            /// 実行中ジョブから取り除かれたかを表す。
            /// 取り除かれたジョブはゴミ箱に入ったジョブと同義
            /// </summary>
            /// <value><c>true</c> if is end; otherwise, <c>false</c>.</value>
            public bool IsEnd { 
                get { return this.isEnd; }
                set { this.isEnd = value; }
            }
        }
        public class SimpleThreadJob : ThreadJob
        {
            Func<object> process;

            /// <param name="process">実行する処理</param>
            /// <param name="callback">実行が終わった時、呼び出される</param>
            public SimpleThreadJob(Func<object> process, Action<ThreadJob> callback)
            {
                this.process = process;
                this.Callback = callback;
            }

            public override void DoProcess()
            {
                // If process throws, Result stays null.
                this.Result = this.process();
            }
        }

        System.Threading.Thread thread;

        object lockObject;
        List<ThreadJob> jobs;
        bool initialized;
        /// <summary>
        /// Milliseconds the worker sleeps at the start of each loop, including when the queue is
        /// empty.
        /// </summary>
        int interval = 1;

        void Awake()
        {
            this.Initialize();
        }

        void OnDestroy()
        {
            this.Finalize ();
        }

		public void Request (Func<object> process, Action<object> onFinish)
		{
			this.StartCoroutine (this.RequestCoroutine (process, onFinish));
		}

		/// <summary>
		/// onFinish runs on the main thread; it receives null if the job's process threw.
		/// </summary>
		public IEnumerator RequestCoroutine(Func<object> process, Action<object> onFinish)
		{
			var wait = true;
			object result = null; 

			//リクエスト
			this.Request (new SimpleThreadJob (process, 
				(j) => {
					// Runs on the worker thread; the coroutine notices the cleared flag at the
					// next frame end.
					result = j.Result;
					wait = false; 
				}
			));

			//待ち
			while (wait) {
				yield return new WaitForEndOfFrame ();
			}

			onFinish (result);
		}

		/// <summary>
		/// リクエストを発行する
		/// </summary>
		void Request(ThreadJob job)
		{
			// Requests are refused until Initialize has run from Awake.
			if (!this.initialized) {
                throw new InvalidOperationException("can not request. initialized false.");
			}
			lock (this.lockObject)
            {
                this.jobs.Add(job);
            }
        }

        void Initialize()
        {
			if (this.initialized) {
				return;
			}
			this.thread = new System.Threading.Thread(ThreadWork);
			this.thread.Start();
			this.lockObject = new object();
			this.jobs = new List<ThreadJob>();
			
			this.initialized = true;
        }

        void Finalize()
        {
            if (this.initialized)
            { 
                this.thread.Abort();
            }
        }

        void ThreadWork()
        {
            while (true) {
                try {
                    Thread.Sleep(interval);

                    if (!initialized) {
                        continue;
                    }

                    if (jobs.Count == 0) {
                        continue;
                    }

                    ThreadJob target;
                    lock (this.lockObject)
                    {
                        // The head job stays in the list while it runs, so new requests are
                        // appended behind it.
                        target = jobs[0];
                    }

                    if (target.IsEnd)
                    {
						lock (this.lockObject)
						{
							jobs.RemoveAt (0);
							target = null;
						}
						continue;
                    }

					try
					{
						target.DoProcess();
					}
					catch (Exception e)
					{
						Debug.Log("ex: " + e.StackTrace);
					} 
					finally
					{
						// In finally, so the job is marked, its callback runs and it is dequeued
						// even when DoProcess throws; otherwise a waiting coroutine would never
						// resume.
						target.IsEnd = true;
						if (target.Callback != null) {
							target.Callback(target);
						}
						
						lock (this.lockObject)
							{
								jobs.RemoveAt (0);
								target = null;
							}
						}

                }
				catch (Exception e)
                {
					Debug.Log("error : " + e.StackTrace);
				}
            }
        }

    }
}
