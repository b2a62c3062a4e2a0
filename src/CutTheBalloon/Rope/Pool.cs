/*
 * Reuses inactive copies of one prefab under a shared parent. The constructor makes initialSize
 * inactive copies. Create hands out the first inactive tracked copy, or instantiates a new one.
 * Remove returns an object by reparenting, renaming and deactivating it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CutTheBalloon.Rope
{
    public class Pool
    {
        private readonly GameObject _original;
        private readonly string _objectName;
        private readonly Transform _objectParent;
        private readonly List<GameObject> _pooledObjects = new List<GameObject>();

        public Pool(GameObject obj, int initialSize, string name, Transform parent)
        {
            _original = obj;
            _objectName = "ObjectName";
            _objectName = name;
            _objectParent = parent;

            for (var i = 0; i < initialSize; i++)
            {
                var ins = Object.Instantiate(_original, Vector3.zero, Quaternion.identity);
                ins.name = name;
                ins.transform.parent = _objectParent;
                ins.SetActive(false);
                _pooledObjects.Add(ins);
            }
        }

        /// <summary>
        /// Leaves the tracking list unchanged, so only objects already in the list can be handed
        /// out again.
        /// </summary>
        public void Remove(GameObject obj)
        {
            obj.transform.parent = _objectParent;
            obj.name = _objectName;
            obj.SetActive(false);
        }

        /// <summary>
        /// Stops tracking the object without deactivating or destroying it.
        /// </summary>
        public void RemoveFromList(GameObject obj)
        {
            _pooledObjects.Remove(obj);
        }

        public GameObject Create()
        {
            for (var i = 0; i < _pooledObjects.Count; i++)
            {
                // Destroyed Unity objects test false. Such entries are removed, and i-- makes the
                // loop check the entry that shifted into their slot.
                if (_pooledObjects[i])
                {
                    if (_pooledObjects[i].activeInHierarchy) continue;
                    _pooledObjects[i].SetActive(true);
                    return _pooledObjects[i];
                }

                _pooledObjects.RemoveAt(i--);
            }

            // Unlike the constructor's copies, this one is not deactivated, and it is tracked at
            // once so later Create calls skip it while it is active.
            var o = Object.Instantiate(_original, Vector3.zero, Quaternion.identity);
            _pooledObjects.Add(o);
            o.name = _objectName;
            o.transform.parent = _objectParent;
            return o;
        }
    }
}
