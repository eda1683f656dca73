/*
 * Stand-in for the game's SemiFunc helpers: room state the host sets, the plainest projection onto
 * the canvas through Camera.main, the vision-obstructing layer mask and the cosmetic slots.
 */
using UnityEngine;

public static class SemiFunc
{
    public enum CosmeticType
    {
        Hat,
        Mask,
        Shirt,
        Pants,
        ArmRight,
        ArmLeft,
        LegRight,
        LegLeft
    }

    /// <summary>Set by the host: whether this client is in a room, and whether it is its master.</summary>
    public static bool InRoom;
    public static bool IsMaster;

    public static bool IsMultiplayer()
    {
        return InRoom;
    }

    public static bool IsMasterClientOrSingleplayer()
    {
        return !InRoom || IsMaster;
    }

    /// <summary>The point seen by the main camera, divided by its depth.</summary>
    public static Vector2 UIWorldToCanvasPosition(Vector3 worldPosition)
    {
        Camera cam = Camera.main;
        if (cam == null) return new Vector2(0f, 0f);
        Vector3 local = Quaternion.Inverse(cam.transform.rotation) * (worldPosition - cam.transform.position);
        if (local.z <= 0f) return new Vector2(0f, 0f);
        return new Vector2(local.x / local.z, local.y / local.z);
    }

    public static LayerMask LayerMaskGetVisionObstruct()
    {
        return LayerMask.GetMask("Default", "Player");
    }
}
