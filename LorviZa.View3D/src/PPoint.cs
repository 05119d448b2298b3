/*
 * Holds a point's identity, selection state, positions and the Unity UI objects of its label, with
 * a fresh GUID Id per instance. UpdateSize fits the label's background and border to the text, and
 * ReleaseResource destroys those objects and clears the references.
 */
using LorviZa.Model;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PPoint
{
    public string Id;
    public string ParentId;
    /// <summary>
    /// Connected entity ID
    /// </summary>
    public string EntityId;
    public bool IsSelected;
    public PPointType Type;

    public Vector3 Position, TextPosition;
    public Renderer renderer;
    public GameObject root;
    public ViewPortType viewPortType;

    public TextMeshProUGUI text;
    public RawImage background, border;

    public float distance;

    public PPoint()
    {
        Id = Guid.NewGuid().ToString();
    }

    public void UpdateSize()
    {
        if (background == null || border == null || text == null) return;

        // Background takes the text's preferred width and height for its current string.
        background.rectTransform.sizeDelta = text.GetPreferredValues(text.text);
        // A 100x20 background gives a 102x22 border.
        border.rectTransform.sizeDelta = background.rectTransform.sizeDelta + new Vector2(2f, 2f);
    }

    public void ReleaseResource()
    {
        if (background) UnityEngine.Object.Destroy(background.gameObject);
        if (border) UnityEngine.Object.Destroy(border.gameObject);
        if (text) UnityEngine.Object.Destroy(text.gameObject);
        if (root) UnityEngine.Object.Destroy(root);

        // Clearing the fields makes UpdateSize return early after release.
        text = null;
        background = null;
        border = null;
        root = null;
    }
}
