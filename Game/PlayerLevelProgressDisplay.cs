using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to represent the HUD element for the level progress
/// </summary>
public class PlayerLevelProgressDisplay : MonoBehaviour {
	#region Inspector Variables
	[SerializeField] GameObject startNode;
    [SerializeField] GameObject incompleteMiddleNode;
    [SerializeField] Sprite completeMiddleNode;
    [SerializeField] GameObject endNode;
	#endregion

	#region Instances
	List<HUDLevelProgressNode> middleNodes = new List<HUDLevelProgressNode>();
    /// <summary>
    /// Starts at -1 so the first SectionStarted event moves it to 0, the index of the first middle
    /// node.
    /// </summary>
    int currentLevelSection = -1;
    #endregion

    /// <summary>
    /// Initialises the level progress display based on the number of level sections
    /// </summary>
    public void Initialise()
    {
        // Must be called before the first section starts, or the section counter falls behind the
        // sections actually played.
        LevelSection.SectionStarted.AddListener(LevelSectionStarted);

        float hudWidth = 0f;
        hudWidth += startNode.GetComponent<RectTransform>().rect.width + endNode.GetComponent<RectTransform>().rect.width;
        // Total width is start + end + (SectionsInLevel - 1) middle widths. For example, widths
        // 40, 40 and 30 with 4 sections give 80 + 90 = 170.
        hudWidth += incompleteMiddleNode.GetComponent<RectTransform>().rect.width * (LevelSection.SectionsInLevel - 1);
        
        CreateLevelProgressBar(LevelSection.SectionsInLevel, hudWidth);
    }

    private void OnDestroy()
    {
        LevelSection.SectionStarted.RemoveListener(LevelSectionStarted);
    }

    /// <summary>
    /// Creates the level progress bar based on the number of sections and total hud width
    /// </summary>
    /// <param name="numberOfLevelSections">The number of level sections</param>
    /// <param name="hudWidth">The total width of the hud element</param>
    private void CreateLevelProgressBar(int numberOfLevelSections, float hudWidth)
    {
        // Position of the first node needs to be the start node
        startNode.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1 * (hudWidth / 2), startNode.GetComponent<RectTransform>().anchoredPosition.y);

        // Now we should get the x pos of the start node
        Vector2 previousNodePosition = startNode.GetComponent<RectTransform>().anchoredPosition;

        var middleNodeWidth = incompleteMiddleNode.GetComponent<RectTransform>().rect.width;

        // One middle node is created per section. Each is placed one middle-node width to the
        // right of the previous one, starting from the start node's x.
        for (int i = 1; i <= numberOfLevelSections; i++)
        {
            var middleNodePosition = previousNodePosition.x + middleNodeWidth;
            // Only the first node gets the extra 8.5 directly. Later nodes inherit it through
            // previousNodePosition.
            if (i == 1) { middleNodePosition += 8.5f; }
            Vector2 position = new Vector2(middleNodePosition, incompleteMiddleNode.GetComponent<RectTransform>().anchoredPosition.y);
            previousNodePosition = position;

            GameObject node = Instantiate(incompleteMiddleNode, position, Quaternion.identity);
            node.transform.SetParent(transform);
            // Re-parenting keeps the world scale, so the local scale is reset to one afterwards.
            node.GetComponent<RectTransform>().localScale = Vector3.one;
            // List order matches section order, which LevelSectionComplete relies on when it
            // indexes by section.
            middleNodes.Add(node.GetComponent<HUDLevelProgressNode>());
        }

        // Centres the end node half a middle width plus half its own width past the last node. For
        // example, 200 + 30/2 + 40/2 = 235.
        var endNodePosition = previousNodePosition.x + incompleteMiddleNode.GetComponent<RectTransform>().rect.width / 2 + endNode.GetComponent<RectTransform>().rect.width/2;

        endNode.GetComponent<RectTransform>().anchoredPosition = new Vector2(endNodePosition, endNode.GetComponent<RectTransform>().anchoredPosition.y);
    }

    /// <summary>
    /// Called when a level section has started
    /// </summary>
    /// <param name="data">The data associated with the event</param>
	private void LevelSectionStarted(object data)
    {
        LevelSection.LevelSectionEventArguments args = (LevelSection.LevelSectionEventArguments)data;

        // Work out the new level section index
        currentLevelSection++;
        
        // Add a listener to the current level section
        LevelSection.CurrentLevelSection.SectionComplete.AddListener(LevelSectionComplete);
    }

    /// <summary>
    /// Called when a level setion is complete, so that it can be reflected in the HUD
    /// </summary>
    private void LevelSectionComplete()
    {
        // Marks the node for the section counted by the latest SectionStarted. This assumes one
        // start event per section, in order.
        middleNodes[currentLevelSection].SectionComplete();
    }
}
