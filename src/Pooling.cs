/*
 * Keeps reusable copies of prefabs so objects are activated and deactivated instead of created and
 * destroyed. Pooler, a singleton, builds one Pool per serialized prefab keyed by the prefab's
 * name; each SpawnObject overload finds the pool by name, takes a free object, sets the given
 * transform values and activates it. An object counts as free while inactive, so deactivating it
 * anywhere returns it to the pool. LastPooledObj holds the object from the latest successful
 * lookup so callers can configure it after spawning.
 */
using System.Collections.Generic;
using UnityEngine;
public class Pool
{
    List<GameObject> SpawnedObjs = new List<GameObject>();
    GameObject Prefab;
    public string PoolName;
    public Pool (string Name,GameObject PooledObj)
    {
        PoolName = Name;
        Prefab = PooledObj;
    }
    public void Deactivate ()
    {
        foreach (var item in SpawnedObjs)
        {
            item.SetActive(false);
        }
    }
    public void ClearPool ()
    {
        // Only forgets the tracked instances: they stay in the scene as they are, and later spawns
        // create new ones.
        SpawnedObjs.Clear();
    }
    public GameObject GetAvailObject ()
    {
        foreach (var item in SpawnedObjs)
        {
            if (!item.activeSelf)
            {
                return item;
            }
        }
        // New instances are parented under the Pooler, which must already have set
        // Pooler.instance.
        GameObject obj = Object.Instantiate(Prefab,Pooler.instance.transform);
        SpawnedObjs.Add(obj);
        return obj;
    }
}

public class Pooler : MonoBehaviour {

    [SerializeField]GameObject[] ObjectsToPool;
    public static Pooler instance;

    List<Pool> PooledObjects = new List<Pool>();

    //To Get Your Spawned Object After SpawnObject Runs
    [HideInInspector] public GameObject LastPooledObj;
   
    void Awake () {
        // A second Pooler removes this component only, leaving its GameObject in place.
        if(instance != null)
        {
            if (instance != this)
            {
                Destroy(this);
            }
        }
        else
        {
            instance = this;
        }

        foreach (var item in ObjectsToPool)
        {
            // The pool key is the prefab's name, so names passed to SpawnObject, such as "Square"
            // or "GreenDeath", must match it exactly; with duplicate names the first pool wins.
            PooledObjects.Add(new Pool (item.name,item));
        }
    }

    //Spawn Objects
    public void SpawnObject (string GameObjectName)
    {
        GameObject Obj = GetAvailObject(GameObjectName);
        if (Obj != null)
        {
            Obj.SetActive(true);
        }
    }
    public void SpawnObject(string GameObjectName, Vector3 Position)
    {
        GameObject Obj = GetAvailObject(GameObjectName);
        if (Obj != null)
        {
            Obj.transform.position = Position;
            Obj.SetActive(true);
        }
    }
    public void SpawnObject(string GameObjectName, Vector3 Position, Vector3 Scale)
    {
        GameObject Obj = GetAvailObject(GameObjectName);
        if (Obj != null)
        {
            Obj.transform.position = Position;
            Obj.transform.localScale = Scale;
            Obj.SetActive(true);
        }
    }
    public void SpawnObject(string GameObjectName, Vector3 Position, Quaternion Rotation)
    {
        GameObject Obj = GetAvailObject(GameObjectName);
        if (Obj != null)
        {
            Obj.transform.position = Position;
            Obj.transform.rotation = Rotation;
            Obj.SetActive(true);
        }
    }
    public void SpawnObject(string GameObjectName, Vector3 Position, Quaternion Rotation, Vector3 Scale)
    {
        GameObject Obj = GetAvailObject(GameObjectName);
        if (Obj != null)
        {
            Obj.transform.position = Position;
            Obj.transform.rotation = Rotation;
            Obj.transform.localScale = Scale;
            Obj.SetActive(true);
        }
    }

    //Find Object To Pool
    GameObject GetAvailObject (string ObjectName)
    {
        foreach (var item in PooledObjects)
        {
            if (item.PoolName == ObjectName)
            {
                // Only a found name updates LastPooledObj; an unknown name logs an error, returns
                // null and leaves the previous value in place.
                LastPooledObj = item.GetAvailObject();
                return LastPooledObj;
            }
        }
        Debug.LogError("No Object With That Name Has Been Added To The Pooler");
        return null;
    }
    //Vanish A Group Of Objects
    public void VanishObjects ()
    {
        foreach (var item in PooledObjects)
        {
            item.Deactivate();
        }
    }
    public void VanishObjects (string ObjectName)
    {
        foreach (var item in PooledObjects)
        {
            if (item.PoolName == ObjectName)
            {
                item.Deactivate();
                return;
            }
        }
    }
    //Clear All Objects From Pooler
    public void Clear ()
    {
        foreach (var item in PooledObjects)
        {
            item.ClearPool();
        }
    }
    public void Clear (string ObjectName)
    {
        foreach (var item in PooledObjects)
        {
            if (item.PoolName == ObjectName)
            {
                item.ClearPool();
                return;
            }
        }
    }
}
