/*
 * Holds the shared point list and hands it to LineController each time this object is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
public class Lines : MonoBehaviour
{
    public static Lines instance;
    

    public List<Transform> points;
    
    [SerializeField] private LineController line;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        line.SetUpLine(points);
    }
    
}
