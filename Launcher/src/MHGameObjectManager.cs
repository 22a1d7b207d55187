using UnityEngine;

/// <summary>
/// Scene helpers: children of an object (destroy all, add, create from a prefab) and the objects
/// under a screen point (2D physics hits).
/// </summary>
public class MHGameObjectManager
{
    public static void AllChildDestroy(GameObject parent)
    {
        Transform transform = parent.transform;
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(transform.GetChild(i).gameObject);
        }
    }

    /// <summary>An instance of prefab as a child of parent, at localPosition.</summary>
    public static GameObject CreateGameObject(GameObject parent, GameObject prefab, Vector3 localPosition)
    {
        GameObject gobject = Object.Instantiate(prefab, parent.transform);
        gobject.transform.localPosition = localPosition;
        return gobject;
    }

    public static void AddChild(GameObject parent, GameObject child)
    {
        child.transform.SetParent(parent.transform, false);
    }

    /// <summary>The topmost object under the screen point, or null.</summary>
    public static GameObject GetClickedObject2D(Vector2 point, Camera camera)
    {
        Vector2 world = camera.ScreenToWorldPoint(point);
        RaycastHit2D hit = Physics2D.Raycast(world, Vector2.zero);
        if (hit.collider == null)
            return null;
        return hit.collider.gameObject;
    }

    /// <summary>Every object under the screen point, or null when there is none.</summary>
    public static GameObject[] GetClickedObjects2D(Vector2 point, Camera camera)
    {
        Vector2 world = camera.ScreenToWorldPoint(point);
        RaycastHit2D[] hits = Physics2D.RaycastAll(world, Vector2.zero);
        if (hits.Length == 0)
            return null;
        GameObject[] gos = new GameObject[hits.Length];
        for (int i = 0; i < hits.Length; i++)
        {
            gos[i] = hits[i].collider.gameObject;
        }
        return gos;
    }
}
