/*
 * Exposes a font outline material through a static Instance that each ResourceManager sets to
 * itself in Awake, so the last one awakened wins and Instance stays null before any Awake runs.
 */
using LorviZa.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResourceManager : MonoBehaviour
{
    public UnityEngine.Material fontOutLineMat;
    void Awake()
    {
        instance = this;
    }

    static ResourceManager instance;
    public static ResourceManager Instance
    {
        get
        {
            return instance;
        }
    }
}
