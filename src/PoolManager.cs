using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoSingleton<PoolManager>
{
    public ResourceManager resourceManager;
    /// <summary>
    /// Deactivates every pooled object and puts it back under the pool parent, making the whole
    /// list available again.
    /// </summary>
    public void ResetObjectList(string name)
    {
        ObjectData objectData = resourceManager.GetObject(name);
        for(int i = 0; i < objectData.objectList.Count; i++)
        {
            objectData.objectList[i].SetActive(false);
            objectData.objectList[i].transform.SetParent(objectData.objectParent.transform);
        }
    }
    /// <summary>
    /// Moves the object to the front of the list. If it was deactivated first, it becomes the next
    /// one GetObject returns.
    /// </summary>
    public void RemoveAddObjectToList(string name, GameObject go)
    {
        ObjectData objectData = resourceManager.GetObject(name);
        objectData.objectList.Remove(go);
        objectData.objectList.Insert(0,go);
    }

    /// <summary>
    /// The list keeps free (inactive) objects at the front and handed-out objects at the back. Only
    /// index 0 is checked, so an empty list throws here.
    /// </summary>
    public GameObject GetObject(string name)
    {
        ObjectData objectData = resourceManager.GetObject(name);
        GameObject getGO = objectData.objectList[0];
        //If the first object in queue is not active choose it
        //else Instantiate a new object; Then choose the first one in queue which will be the newly added object.
        if (!getGO.activeSelf) { 
            getGO.SetActive( true);
            objectData.objectList.Remove(getGO);
            objectData.objectList.Add(getGO);

        }
        else
        {
            // The front object is in use, so every object is treated as busy and a new one is
            // created at index 0.
            resourceManager.AddObject(name,true); //Adds a brand new object to the beginning of the list
            getGO = objectData.objectList[0];
            getGO.SetActive(true);
            objectData.objectList.Remove(getGO);
            objectData.objectList.Add(getGO);
        }
        return getGO;
    }

    public GameObject GetObject(string name, Vector3 pos, Quaternion rot)
    {
        GameObject getGO = GetObject(name);
        getGO.transform.position = pos;
        getGO.transform.rotation = rot;
        return getGO;
    }

    public List<GameObject> GetObjectPool(string name)
    {
        return resourceManager.GetObject(name).objectList;
    }
}
