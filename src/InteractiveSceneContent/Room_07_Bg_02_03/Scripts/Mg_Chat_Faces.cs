/*
 * Shows exactly one face by hiding every entry and then activating the one at index, which must
 * lie within the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mg_Chat_Faces : MonoBehaviour
{
    public List<GameObject> faces;

    
    public void SetFace(int index)
    {
        Debug.Log("<color> Ime je </color>"+gameObject.name);
        for (int i = 0; i < faces.Count; i++)
        {
            faces[i].SetActive(false); 
        }

        faces[index].SetActive(true);
    }
   
}
