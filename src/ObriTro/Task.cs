using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObriTro
{
    /// <summary>
    /// A coroutine run on a MonoBehaviour that can be started, paused, resumed and killed. It stops
    /// with its MonoBehaviour; without one it runs on the kept TaskManager service.
    /// </summary>
    public class Task
    {
        protected IEnumerator m_coroutine;
        protected MonoBehaviour m_monoClass;
        protected bool m_running;
        protected bool m_paused;
        protected bool m_wasKilled;

        public Task()
        {
        }

        public Task(MonoBehaviour monoClass)
        {
            m_monoClass = monoClass;
        }

        /// <summary>
        /// Does not start; the coroutine is read when Start runs, so subclasses may set it after
        /// this constructor.
        /// </summary>
        public Task(MonoBehaviour monoClass, IEnumerator coroutine) : this(monoClass, coroutine, false)
        {
        }

        public Task(MonoBehaviour monoClass, IEnumerator coroutine, bool autoStart)
        {
            m_monoClass = monoClass;
            m_coroutine = coroutine;
            if (autoStart)
            {
                Start();
            }
        }

        public static Task Create(IEnumerator coroutine)
        {
            return Create(null, coroutine, true);
        }

        public static Task Create(IEnumerator coroutine, bool autoStart)
        {
            return Create(null, coroutine, autoStart);
        }

        public static Task Create(MonoBehaviour monoClass, IEnumerator coroutine, bool autoStart)
        {
            return new Task(monoClass, coroutine, autoStart);
        }

        public virtual IEnumerator coroutine { get { return m_coroutine; } set { m_coroutine = value; } }
        public virtual MonoBehaviour monoClass { get { return m_monoClass; } set { m_monoClass = value; } }

        /// <summary>
        /// False once the coroutine ends, the task is killed or its MonoBehaviour is destroyed.
        /// </summary>
        public virtual bool Running { get { return m_running && Host != null; } }
        public virtual bool Paused { get { return m_paused; } }

        /// <summary>
        /// Each read starts a new waiting coroutine on the host, so read it once and yield on it.
        /// </summary>
        public virtual Coroutine UntilDone { get { return Host.StartCoroutine(StillRunning()); } }

        private MonoBehaviour Host
        {
            get
            {
                if (m_monoClass == null)
                {
                    return Service.Get<TaskManager>();
                }
                return m_monoClass;
            }
        }

        public virtual void Start()
        {
            m_running = true;
            m_paused = false;
            m_wasKilled = false;
            Host.StartCoroutine(Run(m_coroutine));
        }

        public virtual IEnumerator StillRunning()
        {
            while (Running)
            {
                yield return null;
            }
        }

        public virtual void Pause()
        {
            m_paused = true;
        }

        public virtual void UnPause()
        {
            m_paused = false;
        }

        public virtual void Kill()
        {
            m_wasKilled = true;
            m_running = false;
            m_paused = false;
        }

        public virtual void Kill(float delayInSeconds)
        {
            Host.StartCoroutine(KillAfter(delayInSeconds));
        }

        private IEnumerator KillAfter(float delayInSeconds)
        {
            yield return new WaitForSeconds(delayInSeconds);
            Kill();
        }

        /// <summary>
        /// Steps the coroutine while running; a paused task holds its place one frame at a time.
        /// </summary>
        private IEnumerator Run(IEnumerator routine)
        {
            while (m_running)
            {
                if (m_paused)
                {
                    yield return null;
                }
                else if (routine != null && routine.MoveNext())
                {
                    yield return routine.Current;
                }
                else
                {
                    m_running = false;
                }
            }
        }
    }

    /// <summary>
    /// Runs its tasks at the same time; UntilDone waits until every one of them has finished.
    /// </summary>
    public class ParallelTasks : Task
    {
        private List<Task> m_tasks = new List<Task>();

        public ParallelTasks(MonoBehaviour monoClass) : base(monoClass)
        {
        }

        /// <summary>
        /// A task already running keeps running; the rest start with this one.
        /// </summary>
        public void addTask(Task task)
        {
            m_tasks.Add(task);
        }

        public override void Start()
        {
            foreach (Task task in m_tasks)
            {
                if (!task.Running)
                {
                    task.Start();
                }
            }
            m_coroutine = WaitForAll();
            base.Start();
        }

        private IEnumerator WaitForAll()
        {
            while (m_tasks.Exists(task => task.Running))
            {
                yield return null;
            }
        }
    }
}
