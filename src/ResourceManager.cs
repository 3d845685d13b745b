using UnityEngine;

/// <summary>
/// Holds the pool entries by name. On Awake each entry gets a parent object under this one,
/// filled with count inactive copies of its dataObject.
/// </summary>
public class ResourceManager : MonoBehaviour
{
    public ObjectData[] pools;

    private void Awake()
    {
        foreach (ObjectData objectData in pools)
        {
            objectData.objectParent = new GameObject(objectData.name);
            objectData.objectParent.transform.SetParent(transform);

            for (int i = 0; i < objectData.count; i++)
            {
                objectData.AddObject();
            }
        }
    }

    /// <summary>
    /// The entry with that name, or null when there is none.
    /// </summary>
    public ObjectData GetObject(string name)
    {
        foreach (ObjectData objectData in pools)
        {
            if (objectData.name == name)
            {
                return objectData;
            }
        }

        return null;
    }

    public void AddObject(string name, bool isNew)
    {
        GetObject(name).AddObject(isNew);
    }
}
