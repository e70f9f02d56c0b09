// Stand-in for NGUI's NGUITools: child creation, activation and destruction helpers used by the game.
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        Attach(parent, go);
        return go;
    }

    public static T AddChild<T>(GameObject parent) where T : Component
    {
        string name = typeof(T).Name;
        GameObject go = new GameObject(name.StartsWith("UI") ? name.Substring(2) : name);
        Attach(parent, go);
        return go.AddComponent<T>();
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    public static void Destroy(UnityEngine.Object obj)
    {
        // Plain deferred Destroy here. NGUI's version skips null and, in play mode, unparents a
        // GameObject first, so the object leaves its parent's children at once.
        UnityEngine.Object.Destroy(obj);
    }

    private static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null)
        {
            return;
        }
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localEulerAngles = Vector3.zero;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    // World-space rectangle (min, max corners) of the container's widget, or of the screen seen by the UI camera.
    internal static void WorldRect(GameObject container, out Vector3 min, out Vector3 max)
    {
        UIWidget w = container != null ? container.GetComponent<UIWidget>() : null;
        if (w != null)
        {
            Vector3[] c = w.worldCorners;
            min = c[0];
            max = c[0];
            for (int i = 1; i < 4; i++)
            {
                min = Vector3.Min(min, c[i]);
                max = Vector3.Max(max, c[i]);
            }
            return;
        }
        min = new Vector3(0f, 0f, 0f);
        max = new Vector3(Screen.width, Screen.height, 0f);
        Camera cam = UICamera.mainCamera;
        if (cam != null)
        {
            min = cam.ScreenToWorldPoint(min);
            max = cam.ScreenToWorldPoint(max);
        }
    }
}
