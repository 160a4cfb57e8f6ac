using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of one prefab: hands out an inactive instance, or a new one when all are in use.
/// </summary>
[CreateAssetMenu(fileName = "Pool", menuName = "Masked/Pool")]
public class ScriptablePoolContainer : ScriptableObject
{
    [SerializeField]
    private GameObject prefab;

    private List<GameObject> instances = new List<GameObject>();

    public GameObject Retrieve(Vector3 _position)
    {
        return Retrieve(_position, Quaternion.identity);
    }

    /// <summary>
    /// An instance placed at the position and rotation and made active.
    /// </summary>
    public GameObject Retrieve(Vector3 _position, Quaternion _rotation)
    {
        if (instances == null)
        {
            instances = new List<GameObject>();
        }

        // Instances die with their scene while the pool asset lives on, so destroyed ones are dropped.
        instances.RemoveAll(instance => instance == null);

        GameObject found = null;
        for (int i = 0; i < instances.Count; i++)
        {
            if (!instances[i].activeSelf)
            {
                found = instances[i];
                break;
            }
        }

        if (found == null)
        {
            if (prefab == null)
            {
                Debug.LogFormat("Pool {0} has no prefab", name);
                return null;
            }

            found = Instantiate(prefab, _position, _rotation);
            instances.Add(found);
        }

        found.transform.position = _position;
        found.transform.rotation = _rotation;
        found.SetActive(true);
        return found;
    }
}
