// Stand-in for NGUI's UIAtlas: only the type is used (sprite atlases hold no data here).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
