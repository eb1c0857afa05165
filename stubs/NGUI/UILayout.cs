// Replacement for NGUI: NGUITools.AddChild and the scroll list pieces (UIScrollView, UIGrid,
// UIDragScrollView, UICenterOnChild) that the level-select screen uses.
using UnityEngine;

public static class NGUITools
{
    // A copy of prefab under parent, at the parent's origin, unrotated, unscaled, on its layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }
}

public class UIScrollView : MonoBehaviour
{
    // Nothing scrolls here, so there is nothing to put back.
    public void ResetPosition()
    {
    }
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    // Lays the active children out in order along x, cellWidth apart.
    public void Reposition()
    {
        int slot = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            child.localPosition = new Vector3(slot * cellWidth, 0f, child.localPosition.z);
            slot++;
        }
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject;
    // Where the panel was moved to so that centeredObject sits at its centre.
    public Vector3 offset;

    public void CenterOn(Transform child)
    {
        centeredObject = child.gameObject;
        offset = -Vector3.Scale(child.localPosition, transform.localScale);
        transform.localPosition = offset;
    }
}
