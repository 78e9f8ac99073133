/*
 * Spawns a hero from a prefab at scene start and passes its HeroUnitMB child to the scene's
 * HeroManagerMB for this object's slot.
 */
using UnityAtoms.BaseAtoms;
using UnityEngine;
using niscolas.UnityUtils.Core;

namespace LegacyOfSinRefactor
{
    public class FilledHeroSlotMB : CachedMB
    {
        [SerializeField]
        HeroSlotMB _selfSlot;
        [SerializeField]
        HeroMB _heroPrefab;
        [SerializeField]
        GameObjectValueList _spawnPointRuntimeSet;

        void Start()
        {
            // Needs at least one spawn point registered before Start runs; only the first one is
            // used.
            Vector3 spawnPos = _spawnPointRuntimeSet[0].transform.position;
            HeroUnitMB heroSpawned =
                Instantiate(_heroPrefab, spawnPos, _heroPrefab.transform.rotation)
                .GetComponentInChildren<HeroUnitMB>();

            FindObjectOfType<HeroManagerMB>().SendHeroToSlot(heroSpawned, _selfSlot);
        }
    }
}
