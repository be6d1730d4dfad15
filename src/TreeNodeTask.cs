/*
 * Wraps an ObriTro.Task as one node in a chain. The wrapped task is the node's own work, nextTrunk
 * links the following node, nextBranches holds one side task, and parent links back to the
 * previous node. Start, pause, kill and status calls pass straight to the wrapped task.
 * startNextTree starts the side task and the next node and returns that node, so a caller can step
 * along the chain one node at a time.
 */
using UnityEngine;
using System.Collections;

public class TreeNodeTask : ObriTro.Task
{
    private TreeNodeTask    m_parent;

    private TreeNodeTask    m_trunk;
    /// <summary>
    /// Only one branch is held; each addNextBranch call overwrites the previous one.
    /// </summary>
    private ObriTro.Task    m_branch;

    private ObriTro.Task    m_task;

    public TreeNodeTask(MonoBehaviour monoClass)
    {
        m_task = new ObriTro.Task(monoClass);
        m_trunk = null;
        m_branch = null;
        m_parent = null;
    }

    public TreeNodeTask(MonoBehaviour monoClass, IEnumerator coroutine)
    {
        m_task = new ObriTro.Task(monoClass, coroutine);
        m_trunk = null;
        m_branch = null;
        m_parent = null;
    }

    public TreeNodeTask(ObriTro.Task task)
    {
        m_task = task;
        m_trunk = null;
        m_branch = null;
        m_parent = null;
    }

    public override Coroutine UntilDone { get { return m_task.UntilDone; } }
    public override System.Collections.IEnumerator coroutine { get { return m_task.coroutine; } set { m_task.coroutine = value; } }

    public override MonoBehaviour monoClass { get { return m_task.monoClass; } set { m_task.monoClass = value; } }

    public override bool Running { get { return m_task.Running; } }
    public override bool Paused { get { return m_task.Paused; } }

    public TreeNodeTask nextTrunk  { get { return m_trunk; } set { m_trunk = value; } }
    public ObriTro.Task nextBranches { get { return m_branch; } set { m_branch = value; } }

    public TreeNodeTask parent { get { return m_parent; } set { m_parent = value; } }
    public ObriTro.Task trunk { get { return m_task; } set { m_task = value; } }

    public override void Start() {  m_task.Start();  }

    /// <summary>
    /// Polls the wrapped task once a frame and ends on the first frame it reports not running.
    /// </summary>
    public override System.Collections.IEnumerator StillRunning()
    {
        while (m_task.Running)
            yield return null;
    }

    public override void Pause() { m_task.Pause(); }
    public override void UnPause() { m_task.UnPause(); }
    public override void Kill() { m_task.Kill(); }
    public override void Kill(float delayInSeconds) { m_task.Kill(delayInSeconds); }

    public void setParent(TreeNodeTask task) { m_parent = task; }
    public void setParent(ObriTro.Task task)
    {
        m_parent = new TreeNodeTask(task);
    }

    /// <summary>
    /// The new parent is built on this node's own monoClass, so its coroutine runs on the same
    /// MonoBehaviour.
    /// </summary>
    public void setParent(IEnumerator coroutine)
    {
        m_parent = new TreeNodeTask(monoClass, coroutine);
    }

    public void setNextTrunk(TreeNodeTask task) { m_trunk = task; }
    public void setNextTrunk(ObriTro.Task task)
    {
        m_trunk = new TreeNodeTask(task);
    }

    public void setNextTrunk(IEnumerator coroutine)
    {
        m_trunk = new TreeNodeTask(monoClass, coroutine);
    }

    public void addNextBranch(ObriTro.Task task) { m_branch = task; }
    public void addNextBranch(IEnumerator coroutine)
    {
        m_branch = new ObriTro.Task(monoClass, coroutine);
    }

    public void pauseChildren()
    {
        if (m_trunk != null)
            m_trunk.Pause();

        if (m_branch != null)
            m_branch.Pause();
    }

    public void unPauseChildren()
    {
        if (m_trunk != null)
            m_trunk.UnPause();

        if (m_branch != null)
            m_branch.UnPause();
    }

    /// <summary>
    /// The branch starts before the next node in the same call. A null return means the chain ends
    /// here, and a caller that keeps the result as its current node must allow for that.
    /// </summary>
    public TreeNodeTask startNextTree()
    {   
        if (m_branch != null)
            m_branch.Start();

        if (m_trunk != null)
            m_trunk.Start();

        return m_trunk;
    }

}
