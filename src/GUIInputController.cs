/*
 * Exposes the most recently awakened instance statically. It shows or hides a descendant found by
 * name through FindDeepChild and returns that transform, or null when the name is not found.
 */
using UnityEngine;

public class GUIInputController : MonoBehaviour
{
    private static GUIInputController instance;

    public static GUIInputController Instance { get { return instance; } }

    void Awake()
    {
        // A later instance replaces any earlier one, and nothing clears the field on destroy.
        instance = this;
    }

    public Transform TurnOffByName(string name)
    {
        Transform tr = transform.FindDeepChild(name);
        if (tr != null)
        {
            tr.gameObject.SetActive(false);
            return tr;
        }
        return null;
    }

    public Transform TurnOnByName(string name)
    {
        Transform tr = transform.FindDeepChild(name);

        if (tr != null)
        {
            tr.gameObject.SetActive(true);
            return tr;
        }

        return null;
    }
}
