/*
 * Declares no members; all behaviour comes from CustomAdInstance and MonoBehaviour.
 */
using UnityEngine;

namespace Ads.AdInterfaces
{
    public class CustomAdMobAppOpenInstance : CustomAdInstance
    {

    }
}
