/*
 * Stand-in for the game's level singletons: each sets its static instance in Awake, and the host
 * sets their state.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    public static LevelGenerator Instance;

    private void Awake()
    {
        Instance = this;
    }
}

public class GameDirector : MonoBehaviour
{
    public enum gameState
    {
        Load,
        Main
    }

    public static GameDirector instance;

    public List<PlayerAvatar> PlayerList = new List<PlayerAvatar>();
    public gameState currentState;

    private void Awake()
    {
        instance = this;
    }
}

public class GameplayManager : MonoBehaviour
{
    public static GameplayManager instance;

    public bool cosmetics;
    public bool playerNames;

    private void Awake()
    {
        instance = this;
    }
}

/// <summary>One entry of the colour table.</summary>
public class PlayerColor
{
    public Color color;
}

public class MetaManager : MonoBehaviour
{
    public static MetaManager instance;

    public List<PlayerColor> colors = new List<PlayerColor>();

    private void Awake()
    {
        instance = this;
    }
}

public class WorldSpaceUIParent : MonoBehaviour
{
    public static WorldSpaceUIParent instance;

    public GameObject playerNamePrefab;

    private void Awake()
    {
        instance = this;
    }
}

/// <summary>The game's script that drives a real player's name label.</summary>
public class WorldSpaceUIPlayerName : MonoBehaviour
{
}

public class Map : MonoBehaviour
{
    public static Map Instance;

    public bool Active;

    private void Awake()
    {
        Instance = this;
    }
}

public class SpectateCamera : MonoBehaviour
{
    public static SpectateCamera instance;

    private void Awake()
    {
        instance = this;
    }
}

public class EnemyParent : MonoBehaviour
{
}
