/*
 * Downloads cross-promotion icons and caches them as PNG files in a local directory.
 * LoadCrossPromoData creates the directory if needed and starts GetTexture, which walks
 * crossPromoData entries one at a time, downloading only icons whose file is missing. The static
 * instance points at the most recently awakened controller.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class CrossPromoController : MonoBehaviour
{
   public static CrossPromoController instance;
   
   public CrossPromoItem crossPromoData;

   private void Awake()
   {
      instance = this;
   }

   private void Start()
   {
      SetUpCrossPromo();
   }

   public void SetUpCrossPromo()
   {
   }
   
   private void LoadCrossPromoData()
   {
      if (!Directory.Exists(Constants.dirPathCrossPromo))
      {
         Directory.CreateDirectory(Constants.dirPathCrossPromo);
      }
      
      StartCoroutine(GetTexture());
      
   }
   
   private void SaveTextureToFile(Texture2D texture, string fileName)
   {
      var bytes = texture.EncodeToPNG();
      // The path is plain concatenation, so Constants.dirPathCrossPromo has to end with a
      // directory separator.
      File.WriteAllBytes(Constants.dirPathCrossPromo + fileName + ".png", bytes);
   }

   private IEnumerator GetTexture()
   {
      for (var i = 0; i < crossPromoData.crossDatas.Count; i++)
      {
         var url = crossPromoData.crossDatas[i].iconUrl;
         var fileName = crossPromoData.crossDatas[i].fileName;

         // Icons already on disk are skipped, so only missing files cause a request.
         if (!File.Exists(Constants.dirPathCrossPromo + fileName + ".png"))
         {
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(url);
            
            yield return www.SendWebRequest();
            
            if (www.isNetworkError || www.isHttpError)
            {
               Debug.Log(www.error);
            
               // After a failed request the error is logged and the loop waits a second before
               // moving on; that icon is tried again on a later run.
               yield return new WaitForSeconds(1f);
            }
            else
            {
               Texture2D texture = ((DownloadHandlerTexture) www.downloadHandler).texture;
               yield return new WaitForSeconds(1f);
            
               SaveTextureToFile(texture, fileName);
               Debug.Log("texture downloaded " + fileName);
            }
         }

      }
   }
}
