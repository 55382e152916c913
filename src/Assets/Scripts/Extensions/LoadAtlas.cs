/*
 * Serves Unity's sprite atlas requests from Addressables: once started, each atlas name Unity asks
 * for is loaded asynchronously and passed back through Unity's callback on success.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

using UnityEngine.U2D;

public class LoadAtlas : MonoBehaviour
{
    void Start()
    {
        // Requests raised before Start runs never reach this handler.
        SpriteAtlasManager.atlasRequested += LoadAtlasRequestFromUnityEngine;
    }

    void LoadAtlasRequestFromUnityEngine(string nameOfAtlas, Action<SpriteAtlas> callback)
    {
        Debug.LogError("nameOfAtlas: " + nameOfAtlas);
        // The requested atlas name is used directly as the Addressables key.
        Addressables.LoadAssetAsync<SpriteAtlas>(nameOfAtlas).Completed += (handle =>
        {
            // On failure the callback is never invoked.
            if (handle.Status == AsyncOperationStatus.Failed)
            {
                Debug.LogError("LoadAtlasRequestFromUnityEngine: failed " + nameOfAtlas);
                return;
            }

            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                Debug.LogError("LoadAtlasRequestFromUnityEngine: Succeeded " + nameOfAtlas);
                callback(handle.Result);
                
            }
        });
    }
}
