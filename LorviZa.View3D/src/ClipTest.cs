/*
 * Builds a 4x3 grid of small red spheres under the content object on Awake, and also holds a
 * recursive GCD helper and two clip-name keys.
 */
using UnityEngine;

public class ClipTest : MonoBehaviour
{
    public Transform one;
    public Transform two;

    public GameObject content;

    private Camera m_Camera;
    private Animation m_Animation;

    private void Awake()
    {
        int numOfWidth = 4;
        int numOfHeight = 3;


        Vector3[] points = new Vector3[numOfWidth * numOfHeight];

        for (int i = 0; i < points.Length; i++)
        {
            points[i].z = -0.5f;
            // Column i % 4 divided by 3 spans x from -0.5 to 0.5. Row i / 4 (integer division)
            // divided by 2 puts row 0 at y = 0.5 and row 2 at y = -0.5. For example, i = 5 gives
            // column 1 with x ≈ -0.167 and row 1 with y = 0.
            points[i].x = ((float)(i % numOfWidth) / (numOfWidth - 1)) - 0.5f;
            points[i].y = 1 - ((float)(i / numOfWidth) / (numOfHeight - 1)) - 0.5f;

            var go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            go.transform.localScale = Vector3.one * 0.5f;
            go.transform.parent = content.transform;
            go.transform.localPosition = points[i];
            go.GetComponent<Renderer>().material.color = Color.red;
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }


    /// <summary>
    /// Euclid's algorithm: (12, 8) → (8, 4) → (4, 0) returns 4.
    /// </summary>
    public static int CalcGCD(int x, int y) => y == 0 ? x : CalcGCD(y, x % y);


    public const string EDITOR_SCENE_ANIMATION_CLIP = "EDITOR_SCENE_ANIMATION_CLIP";
    public const string SIMULATOR_SCENE_ANIMATION_CLIP = "SIMULATOR_SCENE_ANIMATION_CLIP";
}
