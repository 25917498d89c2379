/*
 * Holds one entity's names, distance, IDamagable reference and GameObject for listing.
 */
using UnityEngine;

namespace SRHM.Modules
{
    public class KillableEntityEntry
    {
        public string DisplayName;
        public string ShortName;
        public float Distance;
        public IDamagable Damagable;
        public GameObject GameObject;
    }
}
