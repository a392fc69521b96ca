/*
 * Keeps pre-instantiated copies of each prefab in tObjects, so game elements are reused instead of
 * created each time they are needed. Each prefab index has one list of available elements and one
 * list of elements in use. Awake schedules CreatePool for 0.7 seconds later, so GetObject and
 * FreeObject find the lists null before then. GetObject moves the first available element to the
 * in-use list and grows the pool when none are free; FreeObject moves an element back, using the
 * element's own type index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GST_PoolManager : MonoBehaviour
{

    /// <summary>
    /// Parallel to tiNbObjectInPool: index i gives the prefab and its initial copy count.
    /// </summary>
    public AI_GameElement[] tObjects;
    public int[] tiNbObjectInPool;
    /// <summary>
    /// The enum values double as list indices, so their order must match tObjects.
    /// </summary>
    public enum eObjectInPool { BLOCKI = 0, BLOCK };
    List<List<AI_GameElement>> lAllListsAvailableObjects;
    List<List<AI_GameElement>> lAllListsUnAvailableObjects;
    /// <summary>
    /// Maps a prefab name to its index for the string overload of GetObject.
    /// </summary>
    Hashtable hshTagId;

    private int iCpt;
	// Use this for initialization

    void Awake()
    {
        this.Invoke("CreatePool",0.7f);
    }

    public int GetNbObjectToPool()
    {
        return tObjects.Length;
    }

    public void CreatePool()
    {
        hshTagId = new Hashtable();
        lAllListsAvailableObjects = new List<List<AI_GameElement>>();
        lAllListsUnAvailableObjects = new List<List<AI_GameElement>>();
        for (int i = 0; i < tObjects.Length; ++i)
        {
            // Each prefab's list pair is appended in order, so a list's index equals the prefab's
            // index in tObjects.
            FillArrayList(new List<AI_GameElement>(), new List<AI_GameElement>(), tiNbObjectInPool[i], tObjects[i], i);
        }

    }

    void FillArrayList(List<AI_GameElement> _lListToFill, List<AI_GameElement> _lListUnavailable, int _iNbObj, AI_GameElement _goObjToInstantiate, int _iType)
    {
        lAllListsAvailableObjects.Add(_lListToFill);
        lAllListsUnAvailableObjects.Add(_lListUnavailable);
        FillAvailableList(_lListToFill, _iNbObj, _goObjToInstantiate, _iType, false);
    }

    void FillAvailableList(List<AI_GameElement> _lListToFill, int _iNbObj, AI_GameElement _goObjToInstantiate, int _iType, bool bReFill)
    {

        AI_GameElement newObjectToInstantiate = null;
        // Names are registered only on the first fill; two prefabs with the same name would make
        // Hashtable.Add throw.
        if (!bReFill)
            hshTagId.Add(_goObjToInstantiate.name, _iType);

        for (int i = 0; i < _iNbObj; ++i)
        {
            
            newObjectToInstantiate = GameObject.Instantiate(_goObjToInstantiate);
            _lListToFill.Add(newObjectToInstantiate);
            // The suffix counts available plus in-use copies: the first copy ever made is _1, and
            // a refill made while 4 are in use names its first new copy _5.
            newObjectToInstantiate.name = _goObjToInstantiate.name + "_" + (_lListToFill.Count + lAllListsUnAvailableObjects[_iType].Count);
            newObjectToInstantiate.type = _iType;
            newObjectToInstantiate.spawnedByPoolManager = true;
            // New copies start deactivated and wait in the available list.
            newObjectToInstantiate.ActivateObjectByPoolDuringInit(false);
        }
    }

    AI_GameElement GetObject(List<AI_GameElement> _ListAvailable, List<AI_GameElement> _ListUnAvailable)
    {
        AI_GameElement newObj = _ListAvailable[0];
        _ListAvailable.Remove(newObj);
        _ListUnAvailable.Add(newObj);

        return newObj;
    }


    #region Getters and fx
    public AI_GameElement GetObject(eObjectInPool _eType)
    {
        int index = (int)_eType;
        if (lAllListsAvailableObjects[index].Count == 0)
        {
            // Grows by a quarter of the initial count, at least one: an initial 10 adds 2, an
            // initial 3 adds 1.
            FillAvailableList(lAllListsAvailableObjects[index],
                                Mathf.Clamp(tiNbObjectInPool[index] / 4, 1, tiNbObjectInPool[index]),
                                tObjects[index],
                                index,
                                true);

        }
        AI_GameElement newObj = lAllListsAvailableObjects[index][0];
        lAllListsAvailableObjects[index].Remove(newObj);
        lAllListsUnAvailableObjects[index].Add(newObj);
        return newObj;
    }

    public AI_GameElement GetObject(int _iType)
    {
        if (lAllListsAvailableObjects[_iType].Count == 0)
        {
            // An empty list falls through to the enum overload only to reuse its refill; any int
            // casts to the enum.
            return GetObject((eObjectInPool)_iType);
        }
        AI_GameElement newObj = lAllListsAvailableObjects[_iType][0];
        lAllListsAvailableObjects[_iType].Remove(newObj);
        lAllListsUnAvailableObjects[_iType].Add(newObj);
        return newObj;
    }

    public AI_GameElement GetObject(string sType)
    {
        int index = (int)hshTagId[sType];
        if (lAllListsAvailableObjects[index].Count == 0)
        {
            // The string overload grows the pool one copy at a time.
            FillAvailableList(lAllListsAvailableObjects[index],
                                1,
                                tObjects[index],
                                index,
                                true);

        }
        AI_GameElement newObj = lAllListsAvailableObjects[index][0];
        lAllListsAvailableObjects[index].Remove(newObj);
        lAllListsUnAvailableObjects[index].Add(newObj);
        return newObj;
    }

    

    public void FreeObject(AI_GameElement _goObj)
    {
        // Only elements currently listed as in use go back, so freeing the same element twice has
        // no further effect.
        if (lAllListsUnAvailableObjects[_goObj.type].Remove(_goObj))
        {
            lAllListsAvailableObjects[_goObj.type].Add(_goObj);
        }
    }

   

    #endregion

}
