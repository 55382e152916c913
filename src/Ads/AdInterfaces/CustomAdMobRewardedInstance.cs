/*
 * Subclass of CustomAdInstance that adds no members of its own.
 */
using UnityEngine;

namespace Ads.AdInterfaces
{
    public class CustomAdMobRewardedInstance : CustomAdInstance
    {
        
    }
}
