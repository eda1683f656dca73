/*
 * Stand-in for the game's player avatar and its cosmetics: the fields the host fills, and
 * PlayerMaterial, which paints its renderer's own material from MetaManager's colour table.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class PlayerAvatar : MonoBehaviour
{
    public PhotonView photonView;
    public bool isDisabled;
    public PlayerAvatarVisuals playerAvatarVisuals;
    public PlayerCosmetics playerCosmetics;
    public string playerName;
}

public class PlayerAvatarVisuals : MonoBehaviour
{
    public Transform headLookAtTransform;
}

public class PlayerCosmetics : MonoBehaviour
{
    public List<Cosmetic> cosmeticEquipped = new List<Cosmetic>();
    public int[] colorsEquipped;
}

/// <summary>A worn cosmetic item.</summary>
public class Cosmetic : MonoBehaviour
{
}

public class PlayerMaterial : MonoBehaviour
{
    public SemiFunc.CosmeticType cosmeticType;

    private Material material;

    public void Setup()
    {
        material = GetComponent<Renderer>().material;
    }

    /// <summary>Paints the three colour properties with entry index of the colour table.</summary>
    public void ColorSet(int albedoId, int emissionId, int fresnelId, int index)
    {
        Color color = MetaManager.instance.colors[index].color;
        material.SetColor(albedoId, color);
        material.SetColor(emissionId, color);
        material.SetColor(fresnelId, color);
    }
}
