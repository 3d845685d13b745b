using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of one prefab: returned objects are parked inactive under the pool and handed
/// out again before any new ones are made.
/// </summary>
public class SimpleObjectPool : MonoBehaviour
{

    public GameObject prefab;




    public GameObject GetObject()
    {
        GameObject spawnedGameObject;

        // If there are any inactive objects in the pool, remove one from the pool and use it
        if (inactiveInstances.Count > 0)
        {
            // Stack order means the most recently returned object is handed out first.
            spawnedGameObject = inactiveInstances.Pop();
        }
        // Otherwise, create a new instance
        else
        {
            spawnedGameObject = GameObject.Instantiate(prefab);

            // Attach a component to the spawned object to keep track of which pool it belongs to
            PooledObject pooledObject = spawnedGameObject.AddComponent<PooledObject>();
            pooledObject.pool = this;
        }

        // Make sure that the new object isn't a child of any other object and set it to active
        spawnedGameObject.transform.SetParent(null);
        spawnedGameObject.SetActive(true);

        // Return the new object
        return spawnedGameObject;
    }
    public void ReturnObject(GameObject toReturn)
    {
        // Check to make sure the object came from this pool
        PooledObject pooledObject = toReturn.GetComponent<PooledObject>();

        // Objects from another pool or from no pool are destroyed, not stored, so a foreign object
        // never enters this stack.
        if (pooledObject != null && pooledObject.pool == this)
        {
            // Make this object a child of the pool
            toReturn.transform.SetParent(transform);

            // Deactivate it and add it to the list of inactive objects
            toReturn.SetActive(false);
            inactiveInstances.Push(toReturn);
        }
        else
        {
            Debug.LogWarning(toReturn.name + " was returned to a pool it wasn't spawned from! Destroying.");
            Destroy(toReturn);
        }
    }

    Stack<GameObject> inactiveInstances = new Stack<GameObject>();
}
// A component that is attached to pooled objects so
// they remember which pool they came from
public class PooledObject : MonoBehaviour
{
    public SimpleObjectPool pool;
}
