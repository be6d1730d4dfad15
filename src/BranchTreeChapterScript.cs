/*
 * Builds and lights one chapter's branch tree as UI. Init stores the chapter's node array and
 * hides the object. StartGeneratingBranchTree then walks the nodes once from the first entry,
 * creating an icon for each node that has an image and a line for each parent-to-child link, and
 * widening the content to the largest column. Icons and lines sit in a two-level dictionary keyed
 * by parent id, then node id, which stops repeated walks of shared branches. LightUpCurrentPath
 * needs the tree generated first, since it starts from the stored prologue icon or from icons
 * found by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BranchTreeChapterScript : MonoBehaviour {
    
    /// <summary>
    /// Grid cell size in UI units: column c and row r sit at (40 * (c - 1), -40 * (r - 1)).
    /// </summary>
    private const float NodeSize = 40;
    private const float LineThickness = 3;

    public Transform lineContainer;
    public Transform iconContainer;
    public RectTransform contentsRect;

    private int MaxColumn;

    [SerializeField]
    private List<Sprite> m_branchTreeIconImage;
    [SerializeField]
    private Dictionary<int, Dictionary<int, BranchTreeIconScript>> m_BranchTreeIcons;
    private List<BranchTreeIconScript> m_BranchTreeIconsOnly;

    [SerializeField]
    private GameObject lineTemplate;
    [SerializeField]
    private GameObject iconTemplate;

    private VNBranchTreeNode[] branchTreeDatas;
    private BranchTreeIconScript primaryBranchTreeNode; //Prologue
    private int m_chapter;
    private bool lighted;

    private UnityEngine.UI.GraphicRaycaster m_rayCaster;
    private Canvas m_canvas;

    /// <summary>
    /// Ids already lit, kept across calls so each call walks only the new tail of the path.
    /// </summary>
    private List < int > cachedPathData = new List<int>();
    private bool isBranchTreeGenerated;
    public void SetActive(bool active){
        gameObject.SetActive(active);
    }

    public void LightUpCurrentPath(List<int> pathData)
    {
        // Drops the cached ids except the last, which becomes the start point. Example: cache [5,
        // 7, 9] and path [5, 7, 9, 12, 14] trims to [9, 12, 14], lights from icon 9, then drops 9
        // and appends [12, 14] to the cache. The caller's list is changed in place.
        int i = cachedPathData.Count;
       if(cachedPathData.Count > 0){ i--; }
       
        pathData.RemoveRange(0, i);        

        if (pathData.Count <= 0) { return; }

        // The trimmed list reaches the icons through a static field, set before lighting starts.
        BranchTreeIconScript.TO_LIGHT_UP_OPTIMIZE = pathData;
        if (cachedPathData.Count == 0)
        {
            primaryBranchTreeNode.LightUpRecursively();
        }
        else
        {
            int pathID = pathData[0];
            foreach (BranchTreeIconScript btn in m_BranchTreeIconsOnly)
            {
                if (btn.m_id == pathID) 
                {
                    btn.m_isLit = false;
                    btn.LightUpRecursively();
                    break;
                }
            }
            pathData.RemoveAt(0);
        }
        cachedPathData.AddRange(pathData);
    }

    public void Init (VNBranchTreeNode[] p_branchTreeDatas) {
        m_BranchTreeIcons = new Dictionary<int, Dictionary<int, BranchTreeIconScript>>();
        m_BranchTreeIconsOnly = new List<BranchTreeIconScript>();
        MaxColumn = 0;
        SetActive(false);
        branchTreeDatas = p_branchTreeDatas;
        m_chapter = p_branchTreeDatas[0].chapter;
    }

    public void StartGeneratingBranchTree()
    {
        if (isBranchTreeGenerated) { return; }
        
        RecursiveBranchTreeGenerate(branchTreeDatas[0], null, null);
        contentsRect.sizeDelta = new Vector2(MaxColumn * NodeSize, contentsRect.sizeDelta.y);

        isBranchTreeGenerated = true;
    }

    private void RecursiveBranchTreeGenerate (VNBranchTreeNode node, VNBranchTreeNode prevNode, BranchTreeIconScript prevIcon) {
        int prevId = 0;
        if (prevNode != null) { prevId = prevNode.id; }

        // An edge already built from this parent to this node ends the walk, so a node reached
        // twice through the same parent is not built twice and the dictionary Add below does not
        // throw.
        if (m_BranchTreeIcons.ContainsKey(prevId) && m_BranchTreeIcons[prevId].ContainsKey(node.id)) { return; } //Shortcuts

        if (node.column > MaxColumn) { MaxColumn = node.column; }

        BranchTreeIconScript line = GenerateLine(node, prevNode, prevIcon);
        BranchTreeIconScript iconScript = null;

        //Nodes with true/false data will not have this "imageId"
        if (node.imageId > 0){
            GameObject icon = Instantiate(iconTemplate);
            icon.SetActive(true);
            icon.transform.SetParent(iconContainer);
            icon.transform.localPosition = new Vector3(NodeSize * (node.column - 1), -NodeSize * (node.row - 1));
            icon.transform.localScale = Vector3.one;
            iconScript = icon.GetComponent<BranchTreeIconScript>();
            // The sprite list holds a second set offset by ten, e.g. imageId 3 uses sprites 3 and
            // 13.
            iconScript.Init(true, node.id, node.imageId, m_chapter, m_branchTreeIconImage[node.imageId], m_branchTreeIconImage[node.imageId + 10], node.TextValue);
            if (line != null) {
                line.AddConnectingNodes(iconScript);
            }
            
            // The first icon created, while the dictionary is still empty, becomes the prologue
            // start point for lighting.
            if (m_BranchTreeIcons.Count == 0) {
                primaryBranchTreeNode = iconScript;
            }

            AddItemToBranchTreeDictionary(prevId, node.id, iconScript);
            m_BranchTreeIconsOnly.Add(iconScript);
        }else{
            AddItemToBranchTreeDictionary(prevId, node.id, line);
        }
            // A node without an icon passes its line on as the parent, so its children connect to
            // that line.
            if (iconScript == null) { iconScript = line; }
            // connected lists child ids joined by '_', e.g. "3_4" recurses into nodes 3 and 4; a
            // "0" entry ends the list, and each id must parse as an integer.
            string[] connections = node.connected.Split('_');
            for (int i = 0; i < connections.Length; i++) {
                if (connections[i] == "0") { break; }

                for (int j = 0; j < branchTreeDatas.Length; j++) {
                    if(branchTreeDatas[j].id == int.Parse(connections[i])) {
                        RecursiveBranchTreeGenerate(branchTreeDatas[j], node, iconScript);
                        break;
                    }
                }
            }
    }

    private void AddItemToBranchTreeDictionary(int parentId, int nodeId, BranchTreeIconScript value)
    {
        Dictionary<int, BranchTreeIconScript> internalDictionary;
        if (!m_BranchTreeIcons.TryGetValue(parentId, out internalDictionary))
        {
            internalDictionary = new Dictionary<int, BranchTreeIconScript>();
            m_BranchTreeIcons.Add(parentId, internalDictionary);
        }
        internalDictionary.Add(nodeId, value);
    }

    private BranchTreeIconScript GenerateLine (VNBranchTreeNode node, VNBranchTreeNode prevNode, BranchTreeIconScript prevIcon) {
        if (prevNode == null) { return null; }

        // Worked example: from column 1 row 1 to column 3 row 1 the origins are (0,0) and (80,0),
        // giving a line centred at (60,-20) sized 83 by 3; a drop of one row gives (20,-40) sized
        // 3 by 43; a diagonal step takes the horizontal case, 43 by 3.
        Vector2 currentOrigin = new Vector2(NodeSize * (node.column - 1), NodeSize * (node.row - 1));
        Vector2 prevOrigin = new Vector2(NodeSize * (prevNode.column - 1), NodeSize * (prevNode.row - 1));

        Vector2 delta = currentOrigin - prevOrigin;
        Vector2 position = delta / 2 + prevOrigin;
        // Half a cell is added on each axis so the line runs between cell centres rather than
        // corners.
        position.y += 20;
        delta = new Vector2(Mathf.Abs(delta.x), Mathf.Abs(delta.y));

        if (delta.x == 0) {
            delta.x = NodeSize;
            delta.y += LineThickness;
        } else {
            delta.y = NodeSize;
            delta.x += LineThickness;
        }
        
        position.x += 20;

        GameObject line = Instantiate(lineTemplate);
        line.SetActive(true);
        line.transform.SetParent(lineContainer);
        line.transform.localPosition = new Vector2(position.x, -position.y);
        line.transform.localScale = Vector3.one;

        if (delta.x > delta.y) {
            delta.y = LineThickness;
        } else {
            delta.x = LineThickness;
        }

        line.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(delta.x, delta.y);
        BranchTreeIconScript branchTreeIconScript = line.GetComponent<BranchTreeIconScript>();
        branchTreeIconScript.Init(false, node.id, node.imageId, m_chapter, null, null, string.Empty);

        // Lines are also recorded under key 0 by node id; a later line into an already recorded
        // node takes over the stored line's m_ConnectingNodes instead of being recorded.
        int key = 0;
        if (prevIcon != null) {
            prevIcon.AddConnectingNodes(branchTreeIconScript);
        }

        Dictionary<int, BranchTreeIconScript> internalDictionary;
        BranchTreeIconScript storedLine;

        //If the node doesn't exist anywhere, just add it.
        if (!m_BranchTreeIcons.TryGetValue(key, out internalDictionary) || !internalDictionary.TryGetValue (node.id, out storedLine))
        {
            AddItemToBranchTreeDictionary(key, node.id, branchTreeIconScript);
        }
        else //The node exist in the dictionary
        {
            branchTreeIconScript.m_ConnectingNodes = storedLine.m_ConnectingNodes;
        }
        return branchTreeIconScript;
    }
}
