/*
 * Describes one pooled prefab and creates its inactive instances under a shared parent.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectData
{
    public string name;
    public int count;
    public GameObject dataObject;
    public bool shouldExpand;

    [HideInInspector]
    public List<GameObject> objectList = new List<GameObject>();
    [HideInInspector]
    public GameObject objectParent;
    /// <summary>
    /// objectParent must be assigned first. With isNew true, the instance goes to the front of
    /// objectList, where PoolManager.GetObject takes it next.
    /// </summary>
    public void AddObject(bool isNew = false)
    {
        GameObject addObject = Object.Instantiate(dataObject);
        addObject.transform.SetParent(objectParent.transform);
        addObject.transform.SetAsFirstSibling();
        addObject.transform.position = Vector3.zero;
        addObject.SetActive(false);
        if (isNew)
            objectList.Insert(0,addObject);
        else
            objectList.Add(addObject);
    }
}
