/*
 * Runs a chain of TreeNodeTask nodes one after another as a single task. addNode and addTree
 * append at the tip and set each new node's parent. Start launches one of two coroutines on the
 * MonoBehaviour. Each frame, both copy this task's paused flag onto the current node and its
 * branches, and move to the next node when the current one stops. They differ in whether a node
 * also waits for its sibling branch before moving on.
 */
using UnityEngine;
using System.Collections;
using ObriTro;

public class TreeTask : ObriTro.Task
{
    TreeNodeTask    m_currentTrunk;
    /// <summary>
    /// m_currentTrunk begins at the head and moves forward as nodes finish; m_tipTrunk is the last
    /// node, where appends go. Both null means empty.
    /// </summary>
    TreeNodeTask    m_tipTrunk;

    private bool    m_isTrunkRunning;
    /// <summary>
    /// Set in the constructor; decides which coroutine Start uses.
    /// </summary>
    private bool    m_runNextTrunkUntilAllBranchesFinished;

    public TreeTask(MonoBehaviour monoClass, bool runNextTrunkUntilAllBranchesFinished = false) : base(monoClass)
    {
        m_currentTrunk   = null;
        m_tipTrunk = null;
        m_runNextTrunkUntilAllBranchesFinished = runNextTrunkUntilAllBranchesFinished;
    }

    public TreeNodeTask currentTrunk { get { return m_currentTrunk; } }
    public TreeNodeTask tipTrunk { get { return m_tipTrunk; } }
    public bool isTrunkRunning { get { return m_isTrunkRunning; } }
    public bool isEmpty { get { return m_currentTrunk == m_tipTrunk && m_tipTrunk == null; } }

    /// <summary>
    /// Each read starts a new coroutine that ends once m_isTrunkRunning goes false, so yielding on
    /// it waits for the chain of nodes and not for branches.
    /// </summary>
    public Coroutine UntilTrunkDone
    {
        get
        {
            return m_monoClass.StartCoroutine(trunkStillRunning());
        }
    }

    private void pauseAllBranches(TreeNodeTask currentTrunk)
    {
        // Walks from the given node up through its parents and acts on each parent's branch,
        // passing over a parent that holds none; a node without a parent ends the walk at once.
        for (TreeNodeTask node = currentTrunk; node.parent != null; node = node.parent)
        {
            if (node.parent.nextBranches != null)
                node.parent.nextBranches.Pause();
        }
    }

    /// <summary>
    /// Same upward walk as pauseAllBranches; returns true if any branch found is still running
    /// after unpausing. With nodes A, B, C and a branch only on A, starting from C skips B's empty
    /// slot and returns A's branch Running state.
    /// </summary>
    private bool unPauseAllBranches(TreeNodeTask currentTrunk)
    {
        bool anyBranchRunning = false;
        for (TreeNodeTask node = currentTrunk; node.parent != null; node = node.parent)
        {
            if (node.parent.nextBranches == null)
                continue;
            node.parent.nextBranches.UnPause();
            if (node.parent.nextBranches.Running)
                anyBranchRunning = true;
        }

        return anyBranchRunning;
    }

    private void killAllBranches(TreeNodeTask currentTrunk)
    {
        for (TreeNodeTask node = currentTrunk; node.parent != null; node = node.parent)
        {
            if (node.parent.nextBranches != null)
                node.parent.nextBranches.Kill();
        }
    }

    /// <summary>
    /// Checks the branch held by the current node's parent, which is the side task started together
    /// with the current node.
    /// </summary>
    private bool isSiblingRunning(TreeNodeTask node)
    {
        return (m_currentTrunk.parent != null && m_currentTrunk.parent.nextBranches != null && m_currentTrunk.parent.nextBranches.Running);
    }

    private IEnumerator trunkStillRunning()
    {
        while (m_isTrunkRunning) yield return null;
        
    }

    /// <summary>
    /// Trunk-paced mode: moves on as soon as the current node's own task stops, so earlier branches
    /// may still be running.
    /// </summary>
    private IEnumerator doTaskWaitUntilTrunkFinished()
    {
        if (m_currentTrunk == null)
        {
            m_isTrunkRunning = false;
            m_running = false;
            yield break;
        }

        m_currentTrunk.Start();

        while (m_running)
        {
            if (m_currentTrunk.Running)
            {
                // The paused flag is applied every frame, so pausing or resuming this task reaches
                // the node and every branch above it within one frame.
                if (m_paused)
                {
                    m_currentTrunk.Pause();
                    pauseAllBranches(m_currentTrunk);
                }   
                else
                {
                    m_currentTrunk.UnPause();
                    unPauseAllBranches(m_currentTrunk);
                }
               
            }
            else
            {
                if (m_paused)
                    pauseAllBranches(m_currentTrunk);
                else
                {
                    // This unpause pass also finds running branches. After the last node,
                    // m_isTrunkRunning drops at once, but the task keeps running until no branch
                    // up the chain runs.
                    bool anyBranchRunning = unPauseAllBranches(m_currentTrunk);
                    if (m_currentTrunk.nextTrunk != null)
                    {
                        // ready next node
                        m_currentTrunk = m_currentTrunk.startNextTree();
                    }
                    else
                    {
                        m_running = anyBranchRunning;
                        m_isTrunkRunning = false;
                    }         
                }
            }

            yield return null;
        }

        // If the loop ended by a kill, the current node and every branch up the chain are killed
        // too.
        if (m_wasKilled)
        {
            m_currentTrunk.Kill();
            killAllBranches(m_currentTrunk);
            m_isTrunkRunning = false;
            yield return null;
            
        }
    }

    /// <summary>
    /// All-finished mode: a node counts as busy while its own task or its parent's branch runs, so
    /// the next node starts only after both stop. Only that one parent branch is paused, resumed or
    /// killed here.
    /// </summary>
    private IEnumerator doTaskWaitUntilAllFinished()
    {
        if (m_currentTrunk == null)
        {
            m_isTrunkRunning = false;
            m_running = false;
            yield break;
        }

        m_currentTrunk.Start();

        while (m_running)
        {
            if (m_currentTrunk.Running || isSiblingRunning(m_currentTrunk))
            {
                if (m_paused)
                {
                    m_currentTrunk.Pause();
                    if (m_currentTrunk.parent != null && m_currentTrunk.parent.nextBranches != null)
                         m_currentTrunk.parent.nextBranches.Pause();
                }
                else
                {
                    m_currentTrunk.UnPause();
                    if (m_currentTrunk.parent != null && m_currentTrunk.parent.nextBranches != null)
                        m_currentTrunk.parent.nextBranches.UnPause();
                }
            }
            else
            {
                if (!m_paused)
                {
                    if (m_currentTrunk.nextTrunk != null)
                    {
                        // ready next node
                        m_currentTrunk = m_currentTrunk.startNextTree();
                    }
                    else
                    {
                        m_running = false;
                        m_isTrunkRunning = false;
                    }
                }
            
            }

            yield return null;
        }

        if (m_wasKilled)
        {
            m_currentTrunk.Kill();

            if (m_currentTrunk.parent != null && m_currentTrunk.parent.nextBranches != null)
            {
                m_currentTrunk.parent.nextBranches.Kill();
            }

            m_isTrunkRunning = false;
            yield return null;


        }
    }



    /// <summary>
    /// Unity runs a started coroutine up to its first yield at once. The flags are therefore true
    /// after Start returns, unless the chain is empty and the coroutine has already cleared them.
    /// </summary>
    public override void Start()
    {
        m_running        = true;
        m_isTrunkRunning = true;

        if (m_runNextTrunkUntilAllBranchesFinished)
            m_monoClass.StartCoroutine(doTaskWaitUntilAllFinished());
        else
            m_monoClass.StartCoroutine(doTaskWaitUntilTrunkFinished());
    }

    public void addNode(TreeNodeTask node)
    {
        // null node error handling
        if (node == null)
            return;

        // first node in
        if (isEmpty)
        {
            m_currentTrunk = node;
            m_tipTrunk       = node;
        }
        else // a node is already in
        {
            // The given node itself is linked, not a copy, and parent points back so the branch
            // walks can climb to the head.
            m_tipTrunk.setNextTrunk(node);
            node.parent      = m_tipTrunk;
            m_tipTrunk       = node;  // update tip                 
        }
    }

    public void addNode(IEnumerator coroutine, ObriTro.Task branch = null)
    {
        // null node error handling
        if (coroutine == null)
            return;

        // The optional branch becomes this node's side task. It starts only when this node hands
        // over to a following node.
        ObriTro.Task task = new ObriTro.Task(m_monoClass, coroutine);
        TreeNodeTask node = new TreeNodeTask(task);

        if (branch != null)
            node.nextBranches = branch;


        if (node == null)
            return;

        // first node in
        if (isEmpty)
        {
            m_currentTrunk = node;
            m_tipTrunk     = node;
        }
        else // a node is already in
        {
            m_tipTrunk.setNextTrunk(node);
            node.parent      = m_tipTrunk;
            m_tipTrunk       = node;  // update tip                 
        }
    }

    /// <summary>
    /// Links the other tree's nodes in place rather than copying them, so both trees then share
    /// those nodes.
    /// </summary>
    public void addTree(TreeTask tree)
    {
        // null or empty tree handling
        if (tree == null || tree.isEmpty)
            return;

        // first node in
        if (isEmpty)
        {
            m_currentTrunk = tree.currentTrunk;
            m_tipTrunk     = tree.tipTrunk;
        }
        else// a node is already in
        {
            // Joins the other tree's first node after this tip.
            m_tipTrunk.setNextTrunk(tree.currentTrunk);
            tree.currentTrunk.parent = m_tipTrunk;
            m_tipTrunk = tree.tipTrunk;  // update tip
        }
    }
}
