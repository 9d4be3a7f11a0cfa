/*
 * Stand-in for the game's hazards, not the game: the zombie and its manager, and the ghost ball,
 * with what the plug-in sets on them.
 */
using System.Collections.Generic;
using UnityEngine;

public class MushroomZombie : MonoBehaviour
{
    public float lifetime;
}

public class ZombieManager : MonoBehaviour
{
    public static ZombieManager Instance;

    public List<MushroomZombie> zombies = new();

    void Awake() => Instance = this;

    public void RegisterZombie(MushroomZombie zombie) => zombies.Add(zombie);
}

namespace Peak
{
    public class GhostBall : MonoBehaviour
    {
        public float maxHeight, chaseHeight;
    }
}
