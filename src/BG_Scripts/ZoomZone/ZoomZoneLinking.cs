/*
 * A serializable tree node that pairs a zoom-zone click object with nested child links.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class ZoomZoneLinking
{
    public bool foldTask;

    public ZoomZoneClickObject zzco;
    public List<ZoomZoneLinking> zoomZones = new List<ZoomZoneLinking>();

}
