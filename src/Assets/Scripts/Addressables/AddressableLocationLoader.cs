/*
 * Looks up every Addressables resource location tagged with the given label and, once the lookup
 * finishes, appends each one to the caller's list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;

public static class AddressableLocationLoader
{
    public static async Task GetAll(string label, IList<IResourceLocation> loadedLocations)
    {
        var locations = Addressables.LoadResourceLocationsAsync(label);
        
        foreach(var loc in await locations.Task)
            loadedLocations.Add(loc);
    }
}
