/*
 * Instantiates one Addressables object for each location, in list order, waiting for each one to
 * finish before starting the next, and appends every result to the caller's list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;

public static class CreateAddressablesLoader
{
    public static async Task ByLoadedAddress<T>(IList<IResourceLocation> loadedLocations, List<T> createdObjs) where T: Object
    {
        foreach (var loc in loadedLocations)
        {
            // The as cast gives null when the instance is not a T, and that null is still added to
            // the list.
            T obj = await Addressables.InstantiateAsync(loc).Task as T;
            createdObjs.Add(obj);
        }
    }
}
