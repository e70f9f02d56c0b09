// Stand-in for NGUI's UICamera: each Update turns Input touches into NGUI messages (OnPress, OnDrag, OnDragOut, OnClick)
// sent to the topmost GameObject whose collider is under the touch. Stand-in hook: Aim(go) sends the next touch to go.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    private class TouchState
    {
        public GameObject pressed;
        public Vector2 start;
        public Vector2 last;
        public bool dragged;
        public bool draggedOut;
    }

    private const float ClickThreshold = 10f;

    private static readonly List<UICamera> live = new List<UICamera>();
    private static GameObject aimed;

    [System.NonSerialized] private readonly Dictionary<int, TouchState> touches = new Dictionary<int, TouchState>();

    private static UICamera First
    {
        get
        {
            live.RemoveAll(c => c == null);
            return live.Find(c => c.enabled && c.gameObject.activeInHierarchy);
        }
    }

    public static Camera mainCamera
    {
        get
        {
            UICamera first = First;
            return first != null ? first.GetComponent<Camera>() : null;
        }
    }

    public static void Aim(GameObject go)
    {
        aimed = go;
    }

    private void OnEnable()
    {
        if (!live.Contains(this))
        {
            live.Add(this);
        }
    }

    private void OnDisable()
    {
        live.Remove(this);
        touches.Clear();
    }

    private void Update()
    {
        if (First != this)
        {
            return;
        }
        // Only touches are read. NGUI's UICamera also turns mouse input into these messages, so
        // mouse clicks reach nothing here.
        for (int i = 0; i < Input.touchCount; i++)
        {
            Handle(Input.GetTouch(i));
        }
    }

    private void Handle(Touch touch)
    {
        TouchState state;
        touches.TryGetValue(touch.fingerId, out state);
        if (touch.phase == TouchPhase.Began)
        {
            state = new TouchState { start = touch.position, last = touch.position };
            touches[touch.fingerId] = state;
            state.pressed = aimed != null ? aimed : HitTest(touch.position);
            aimed = null;
            if (state.pressed != null)
            {
                state.pressed.SendMessage("OnPress", true);
            }
            return;
        }
        if (state == null)
        {
            return;
        }
        if (touch.phase == TouchPhase.Moved)
        {
            Vector2 delta = touch.position - state.last;
            state.last = touch.position;
            if ((touch.position - state.start).magnitude > ClickThreshold)
            {
                state.dragged = true;
            }
            if (state.pressed == null)
            {
                return;
            }
            state.pressed.SendMessage("OnDrag", delta);
            if (!state.draggedOut && !IsUnder(state.pressed, touch.position))
            {
                state.draggedOut = true;
                state.pressed.SendMessage("OnDragOut");
            }
        }
        else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            touches.Remove(touch.fingerId);
            if (state.pressed == null)
            {
                return;
            }
            state.pressed.SendMessage("OnPress", false);
            if (touch.phase == TouchPhase.Ended && !state.dragged)
            {
                state.pressed.SendMessage("OnClick");
            }
        }
    }

    private static Vector3 WorldPoint(Vector2 screen)
    {
        Camera cam = mainCamera;
        Vector3 p = new Vector3(screen.x, screen.y, 0f);
        return cam != null ? cam.ScreenToWorldPoint(p) : p;
    }

    private static bool Contains(Component collider, Vector3 p)
    {
        BoxCollider box = collider as BoxCollider;
        if (box != null)
        {
            if (!box.enabled)
            {
                return false;
            }
            Bounds b = box.bounds;
            return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
        }
        CircleCollider2D circle = collider as CircleCollider2D;
        if (circle != null && circle.enabled)
        {
            Bounds b = circle.bounds;
            Vector2 d = new Vector2(p.x - b.center.x, p.y - b.center.y);
            return d.magnitude <= b.extents.x;
        }
        return false;
    }

    private static bool IsUnder(GameObject go, Vector2 screen)
    {
        if (!go.activeInHierarchy)
        {
            return false;
        }
        Vector3 p = WorldPoint(screen);
        return Contains(go.GetComponent<BoxCollider>(), p) || Contains(go.GetComponent<CircleCollider2D>(), p);
    }

    private static GameObject HitTest(Vector2 screen)
    {
        // Hits come from collider bounds in x and y only, where NGUI raycasts through the physics
        // engine, so a collider's z position plays no part here.
        Vector3 p = WorldPoint(screen);
        GameObject best = null;
        int bestDepth = int.MinValue;
        // Engine.Objects lists components in hierarchy order, so a later equal depth wins with >=.
        foreach (Component c in Engine.Objects<Component>())
        {
            if (c == null || !(c is BoxCollider || c is CircleCollider2D) || !c.gameObject.activeInHierarchy || !Contains(c, p))
            {
                continue;
            }
            int d = Depth(c.gameObject);
            if (d >= bestDepth)
            {
                bestDepth = d;
                best = c.gameObject;
            }
        }
        return best;
    }

    private static int Depth(GameObject go)
    {
        UIWidget w = go.GetComponent<UIWidget>();
        int depth = 0;
        if (w != null)
        {
            depth = w.depth;
        }
        else
        {
            UIWidget[] below = go.GetComponentsInChildren<UIWidget>();
            if (below.Length > 0)
            {
                depth = int.MinValue;
                foreach (UIWidget b in below)
                {
                    depth = Mathf.Max(depth, b.depth);
                }
            }
        }
        UIPanel panel = go.GetComponentInParent<UIPanel>();
        return (panel != null ? panel.depth : 0) * 1000 + depth;
    }
}
